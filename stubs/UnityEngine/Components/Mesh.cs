// Stand-in for UnityEngine.Mesh (Unity engine, not available here): only its blend shape names, which a
// host gives when it builds the mesh; no geometry.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private readonly string[] m_BlendShapeNames;

        /// <summary>Stand-in only: a mesh with these blend shapes, in index order.</summary>
        public Mesh(params string[] blendShapeNames)
        {
            m_BlendShapeNames = blendShapeNames;
        }

        public int blendShapeCount => m_BlendShapeNames.Length;

        public string GetBlendShapeName(int shapeIndex) => m_BlendShapeNames[shapeIndex];
    }
}
