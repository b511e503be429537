namespace Tools.Components.Framework
{
    /// <summary>
    /// Returned by RegisterEvent and BindableProperty.Register; UnRegister removes that handler.
    /// </summary>
    public interface IUnRegister
    {
        void UnRegister();
    }
}
