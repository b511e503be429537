// Stand-in for UnityEngine's WebCamTexture and WebCamDevice (Unity engine, not available here): one camera
// that, once playing, delivers a blank (black) frame of the asked size every frame.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Stand-in Camera" } };

        public bool isPlaying { get; private set; }

        public bool didUpdateThisFrame => isPlaying;

        public bool videoVerticallyMirrored => false;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            width = requestedWidth;
            height = requestedHeight;
        }

        public void Play() => isPlaying = true;

        /// <summary>Fills colors (allocated when null) with the current frame, which is blank.</summary>
        public Color32[] GetPixels32(Color32[] colors)
        {
            colors ??= new Color32[width * height];
            System.Array.Fill(colors, new Color32(0, 0, 0, 255));
            return colors;
        }
    }
}
