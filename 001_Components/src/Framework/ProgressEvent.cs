namespace Components.Framework
{
    /// <summary>
    /// A percentage of work done, for the task named by Key.
    /// </summary>
    public class ProgressEvent : IEvent
    {
        public int Progress { get; }

        public string Key { get; }

        public ProgressEvent(int progress, string key)
        {
            Progress = progress;
            Key = key;
        }
    }
}
