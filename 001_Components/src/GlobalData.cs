/*
 * Persisted, lazily loaded singleton of app-wide settings and face embeddings. Instance loads the
 * data file on first access, LoadData falls back to fresh defaults, and SaveData and Save
 * serialise the current instance back to the same file. Delete clears both, so the next access
 * recreates and saves defaults.
 */
using UnityEngine;
using Components.Utils;
using System.IO;
using System.Collections.Generic;
using Components.Extensions;
using Components.Framework;
using System;
using DG.Tweening;
using UnityEngine.Rendering;

[System.Serializable]
public class GlobalData
{
    public static VideoDetectData VideoDetectData { get; set; } = null;

    static private string _DataPath = NativePersistent.PathForFile("GameData.bytes", "Global","GameData");
    public static GlobalData _Instance = null;
    private static readonly object _instanceLock = new object();
    public static GlobalData Instance
    {
        get
        {
            // The unlocked test serves the common path, and the second test inside the lock stops
            // two threads from both loading.
            if (_Instance != null)
            {
                return _Instance;
            }

            lock (_instanceLock)
            {
                if (_Instance == null)
                {
                    LoadData();
                }
                return _Instance;
            }
        }

        set { _Instance = value; }
    }

    public static void NewGlobalData(bool force = false)
    {
        // Replaces any current instance. Init must run before Save so that m_faceEmbeding is an
        // empty dictionary rather than null.
        _Instance = new GlobalData();
        _Instance.Init();
        _Instance.Save(force);
    }

    public void Init()
    {
        m_faceEmbeding = new Dictionary<string, EmbedingData>();
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    /// <returns></returns>
    public static GlobalData LoadData()
    {
        // An unreadable file (FormatException) gives defaults, left unsaved until the next save.
        if (File.Exists(_DataPath))
        {
            try
            {
                GlobalData deSerialisedResults = NativePersistent.DeSerialise<GlobalData>(_DataPath);
                _Instance = deSerialisedResults;
            }
            catch (System.FormatException)
            {
                _Instance = new GlobalData();
                _Instance.Init();
            }
        }
        else
        {
            // A missing file is created here, already holding defaults.
            NewGlobalData();
        }

        return _Instance;
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    public static void SaveData() { Instance.Save(); }

    public void Save(bool force = false)
    {
        NativePersistent.WriteTextToFile(UltimateJson.JsonObject.Serialise(_Instance), _DataPath);
    }

    public string m_helpUrl = "http://help.example/blog/index.php/2022/09/06/videoanalysis/";
    public Dictionary<string, EmbedingData> m_faceEmbeding;
    public bool m_faceManagerStat = false;

    public static void Delete() 
    {
        // Setting Instance to null makes the next Instance read go through LoadData, which finds
        // no file and writes new defaults.
        Instance = null;
        NativePersistent.DeleteFile(_DataPath);
    }
}
