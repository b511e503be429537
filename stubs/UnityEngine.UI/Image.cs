// Stand-in for UnityEngine.UI.Image (Unity UI, not available here): shows a sprite tinted by a colour;
// nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }
}
