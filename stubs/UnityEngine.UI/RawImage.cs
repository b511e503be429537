// Stand-in for UnityEngine.UI.RawImage (Unity UI, not available here): shows a texture; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : MonoBehaviour
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }
    }
}
