namespace Components.Framework
{
    /// <summary>
    /// The UI system; GameArchitecture.Loading registers it.
    /// </summary>
    public class UIManager : BaseSystem
    {
    }
}
