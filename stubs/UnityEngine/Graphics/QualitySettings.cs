// Stand-in for UnityEngine's QualitySettings and ColorSpace (Unity engine, not available here): the colour
// space is a project setting in Unity, a host setting here.
namespace UnityEngine
{
    public enum ColorSpace
    {
        Gamma = 0,
        Linear = 1,
    }

    public static class QualitySettings
    {
        public static ColorSpace activeColorSpace { get; set; } = ColorSpace.Gamma;
    }
}
