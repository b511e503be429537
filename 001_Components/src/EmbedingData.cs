/*
 * Holds a file path, its recorded byte size and an embedding vector; Check clears all three when
 * the path is empty, the file is missing or its length differs from m_size.
 */
using System;
using System.IO;

[Serializable]
public class EmbedingData
{
    public string m_id;
    public string m_file;
    public long m_size;
    public float[] m_embeding;

    public void Check()
    {
        if (string.IsNullOrEmpty(m_file)||!File.Exists(m_file))
        {
            Reset();
            return;
        }

        FileInfo file = new FileInfo(m_file);
        if (file.Length!=m_size)
        {
           Reset();
        }
    }

    private void Reset()
    {
        m_file = null;
        m_embeding = null;
        m_size = 0;
    }
}
