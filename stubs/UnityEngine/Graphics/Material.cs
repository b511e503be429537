// Stand-in for UnityEngine's Shader and Material (Unity engine, not available here): a material keeps its
// shader and color; what is set for drawing is dropped, as nothing is drawn.

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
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
            name = source.name;
        }

        public void SetMatrix(string name, Matrix4x4 value)
        {
        }
    }
}
