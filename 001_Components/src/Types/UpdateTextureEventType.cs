/// <summary>
/// Stage of a texture source carried by UpdateTextureEvent.
/// </summary>
public enum UpdateTextureEventType
{
    FrameUpdate,
    FirstFrameReady,
    Finished
}
