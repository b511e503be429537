namespace Components.Framework
{
    /// <summary>
    /// A system registers itself with the current architecture when constructed.
    /// </summary>
    public abstract class BaseSystem : IBelongToArchitecture
    {
        protected BaseSystem()
        {
            this.GetArchitecture().RegisterSystem(this);
        }
    }
}
