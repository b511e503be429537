namespace Components.Framework
{
    /// <summary>
    /// A model registers itself with the current architecture when constructed, then runs Init.
    /// </summary>
    public abstract class BaseModel : IBelongToArchitecture
    {
        protected BaseModel()
        {
            this.GetArchitecture().RegisterModel(this);
            Init();
        }

        public abstract void Init();
    }
}
