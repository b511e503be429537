/*
 * Three event categories; by declaration order their values are 0, 1 and 2.
 */
namespace Native.Entities.Req.Analytics {
    public enum CommonEventType{
        common,
        complete,
        revenue,
    }
}
