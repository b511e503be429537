namespace Components.Framework
{
    /// <summary>
    /// A percentage of work done; key names the task, but no handler tells tasks apart.
    /// </summary>
    public class ProgressEvent : IEvent
    {
        public int Progress { get; }

        public ProgressEvent(int progress, string key)
        {
            Progress = progress;
        }
    }
}
