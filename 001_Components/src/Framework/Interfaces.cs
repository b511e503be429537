namespace Components.Framework
{
    /// <summary>
    /// Something that talks through the current architecture (see ArchitectureExtensions).
    /// </summary>
    public interface IBelongToArchitecture
    {
    }

    /// <summary>
    /// Marks a helper class that the architecture's parts use.
    /// </summary>
    public interface IUtility
    {
    }

    /// <summary>
    /// Marks a type sent on the architecture's event bus.
    /// </summary>
    public interface IEvent
    {
    }
}
