/*
 * Drives one user tile in a face list. SetData binds a FaceItem and shows the image saved for its
 * id, and the two buttons send that item as an event. The container button requests selection. The
 * change-user button lets the user pick an image, runs face recognition on it, stores the file,
 * size and first embedding in the shared GlobalData dictionary, and saves. SetData must run before
 * either button is clicked, because both handlers read the bound item.
 */
using Components.Extensions;
using Components.Framework;
using Components.Framework.ECS;
using Components.Logger;
using Components.Utils;
using SFB;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class UserItem : Entity
{
    public Button m_ContainerButton;
    public Button m_ChangeUserButton;
    public Image m_Icon;
    public Sprite m_default;
    public Color m_activeColor;
    public Color m_deactiveColor;
    FaceItem m_item { get; set; }
    Dictionary<string, EmbedingData> m_faceEmbeding;
    /// <summary>
    /// Reads the GlobalData dictionary once and reuses that reference, so entries written here go
    /// into the global store.
    /// </summary>
    public Dictionary<string, EmbedingData> FaceEmbeding
    {  
        get
        {
            if (null != m_faceEmbeding)
                return m_faceEmbeding;

            m_faceEmbeding = GlobalData.Instance.m_faceEmbeding;
            return m_faceEmbeding;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        m_ContainerButton.onClick.AddListener(OnContainerButtonClick);
        m_ChangeUserButton.onClick.AddListener(OnChangeUserButtonClick);
    }

    void OnContainerButtonClick()
    {
        m_item.m_ActionType = ActionType.CHANGE_SELECTED;

        this.SendEvent(m_item);
    }

    void OnChangeUserButtonClick()
    {
        var _prefsName = "_OpenUserFacePath";
        var data = FaceEmbeding.GetData(m_item.m_id);

        if (null == data)
        {
            data = new EmbedingData();
            FaceEmbeding[m_item.m_id] = data;
        }
        var lastDirPath = PrefsTools.LoadStringData(_prefsName,"");
        var extensions = new[] {
            new ExtensionFilter("All Files", "*" ),
        };

        // Falls back to the project data folder when no folder was remembered or it no longer
        // exists.
        if (0== lastDirPath.Length  || !Directory.Exists(lastDirPath))
            lastDirPath = UnityEngine.Application.dataPath;
        string[] filePaths = SFB.StandaloneFileBrowser.OpenFilePanel("选择视频文件", lastDirPath, extensions, true);
        // A cancelled dialog resets the tile to the default icon and normal scale, and saves a
        // fresh empty record over any previous one.
        if (null == filePaths || 0 == filePaths.Length)
        {
            Log.I("取消操作！");

            m_Icon.sprite = m_default;
            this.transform.localScale = Vector3.one;

            FaceEmbeding[m_item.m_id] = new EmbedingData();
            GlobalData.Instance.Save(false);
            return;
        }

        // Only the first selected path is used.
        var file = filePaths[0];

        var sprite = NativePersistent.GetSprite(file);
        m_Icon.SetSprite(sprite);
        var fileInfo = new FileInfo(file);
        data.m_file = file;
        data.m_size = fileInfo.Length;

        var list = GetEntity<FaceRecognizeVideoEntity>("FaceRecognizeVideoEntity").ProcessImage(sprite.texture);
        // Cleared first so that an image with no detected face leaves no embedding from an earlier
        // file.
        data.m_embeding = null;
        if (null != list && list.Count > 0)
        {
            data.m_embeding = list[0].m_embeding;
        }
        data.m_id = m_item.m_id;
        GlobalData.Instance.Save(false);

        m_item.m_ActionType = ActionType.CHANGE_USER;
        m_item.m_times = null;
        this.SendEvent(m_item);

        // Remembers the chosen file's folder so the next dialog opens there.
        var dic = Path.GetDirectoryName(file);
        PrefsTools.SaveStringData(_prefsName, dic);
    }

    public void SetData(FaceItem item)
    {
        m_item = item;

        var emb = FaceEmbeding.GetData(m_item.m_id);
        if (null != emb)
        {
            var sprite = NativePersistent.GetSprite(emb.m_file);
            if (null != sprite && null != sprite.texture)
            {
                m_Icon.SetSprite(sprite);
            }
        }
    }

    public void Active()
    {
        m_ContainerButton.GetComponent<Image>().color = m_activeColor;
    }

    public void Deactive()
    {
        m_ContainerButton.GetComponent<Image>().color = m_deactiveColor;
    }
}
