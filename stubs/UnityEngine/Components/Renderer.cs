// Stand-in for UnityEngine's Renderer, MeshRenderer, SpriteRenderer and SkinnedMeshRenderer (Unity engine,
// not available here): they hold what they would draw; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        private bool m_Instanced;

        public Material sharedMaterial
        {
            get => m_Material;
            set
            {
                m_Material = value;
                m_Instanced = false;
            }
        }

        /// <summary>The first read swaps the shared material for this renderer's own copy, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Instanced = true;
                }
                return m_Material;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;
        [SerializeField] private float[] m_BlendShapeWeights = new float[0];

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            if (m_BlendShapeWeights.Length < m_Mesh.blendShapeCount) System.Array.Resize(ref m_BlendShapeWeights, m_Mesh.blendShapeCount);
            m_BlendShapeWeights[index] = value;
        }

        public float GetBlendShapeWeight(int index) => index < m_BlendShapeWeights.Length ? m_BlendShapeWeights[index] : 0f;
    }
}
