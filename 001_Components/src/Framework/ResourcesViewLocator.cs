namespace Components.Framework
{
    /// <summary>
    /// The system that locates views in Resources; GameArchitecture.Loading registers it.
    /// </summary>
    public class ResourcesViewLocator : BaseSystem
    {
    }
}
