// Stand-in for UnityEngine's Shader and Material (Unity engine, not available here): a material keeps its
// shader, color and the matrices set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();

        public Shader shader { get; }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            m_Matrices = new Dictionary<string, Matrix4x4>(source.m_Matrices);
            name = source.name;
        }

        public void SetMatrix(string name, Matrix4x4 value) => m_Matrices[name] = value;
    }
}
