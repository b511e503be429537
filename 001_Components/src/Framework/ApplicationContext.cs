namespace Components.Framework
{
    /// <summary>
    /// Holds the architecture the running game uses.
    /// </summary>
    public class ApplicationContext
    {
        public static ApplicationContext Instance { get; } = new ApplicationContext();

        public ArchitectureBase Architecture { get; private set; }

        public void SetArchitecture(ArchitectureBase architecture)
        {
            Architecture = architecture;
        }
    }
}
