/*
 * Takes a chosen subset of joints from a detected body pose, rescales them into one unit-length
 * vector, and scores two poses by cosine similarity. Build both poses with the same index list so
 * the joints line up, then call Normalization before CosineSimilarity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Components
{
    /// <summary>
    /// 姿势数据结构体
    /// </summary>
    [Serializable]
    public class PoseSimilarityData
    {
        public int[] m_indexs;
        public Vector4[] m_coords;
        public Vector3 m_min = new Vector3(9999, 9999, 9999);
        public float m_max = -9999;

        public PoseSimilarityData(BodyPoseEvent detect, int[] indexs)
        {
            m_indexs = indexs;
            m_min = new Vector3(9999,9999,9999);
            m_max = -9999;
            m_coords = new Vector4[indexs.Length];
            for (int i = 0; i < m_indexs.Length; i++)
            {
                int index = m_indexs[i];
                // Indices past the detected joints are skipped, leaving a zero vector in that slot
                // and keeping it out of the min and max.
                if (index < detect.m_coords.Length)
                {
                    m_coords[i] = detect.m_coords[index];
                    
                    m_min = Vector3.Min(m_min, m_coords[i]);
                    m_max = Mathf.Max(m_max, m_coords[i].x, m_coords[i].y, m_coords[i].z);
                }
            }
        }

        public PoseSimilarityData Init()
        {
            // Folds every slot, zero slots included, into the existing min and max without
            // resetting them.
            for (int i = 0; i < m_coords.Length; i++)
            {
                m_min = Vector3.Min(m_min, m_coords[i]);
                m_max = Mathf.Max(m_max, m_coords[i].x, m_coords[i].y, m_coords[i].z);
            }

            return this;
        }

        public PoseSimilarityData Normalization()
        {
            float scale = 0;
            for (int i = 0; i < m_coords.Length; i++)
            {
                // The cast drops w, and each joint is shifted by the per-axis minimum and divided
                // by the single largest component, e.g. min (1,1,1) and max 3 map (3,2,1) to
                // (2/3,1/3,0).
                m_coords[i] = ((Vector3)m_coords[i] - m_min) / m_max;

                scale += Mathf.Pow(m_coords[i].x, 2);
                scale += Mathf.Pow(m_coords[i].y, 2);
                scale += Mathf.Pow(m_coords[i].z, 2);
            }

            // Dividing by the norm of all components together gives the whole pose unit length.
            scale = Mathf.Sqrt(scale);
            for (int i = 0; i < m_coords.Length; i++)
            {
                m_coords[i] = m_coords[i] / scale;
            }
            
            return this;
        }

        public float CosineSimilarity(PoseSimilarityData target)
        {
            float molecule = 0;
            float denominator1 = 0;
            float denominator2 = 0;
            
            for (int i = 0; i < m_coords.Length; i++)
            {
                molecule += m_coords[i].x * target.m_coords[i].x + m_coords[i].y * target.m_coords[i].y +
                            m_coords[i].z * target.m_coords[i].z;
                            
                denominator1 += m_coords[i].x * m_coords[i].x + m_coords[i].y * m_coords[i].y +
                               m_coords[i].z * m_coords[i].z;
                               
                denominator2 += target.m_coords[i].x * target.m_coords[i].x + target.m_coords[i].y * target.m_coords[i].y +
                               target.m_coords[i].z * target.m_coords[i].z;
            }
            denominator1 = Mathf.Sqrt(denominator1);
            denominator2 = Mathf.Sqrt(denominator2);

            // The result ranges from -1 to 1 over x, y and z, and target must hold at least as
            // many joints. For two normalized poses both norms are 1, so this equals the dot
            // product.
            return molecule / (denominator1 * denominator2);
        }
    }
}
