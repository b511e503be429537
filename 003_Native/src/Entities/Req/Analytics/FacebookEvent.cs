/*
 * Read-only Facebook app event names for an unlocked achievement, an achieved level, available
 * payment info and a completed tutorial.
 */
namespace Native.Entities.Req.Analytics
{
    public static class FacebookEvent
    {
        public static readonly string EVENT_UNLOCKED_ACHIEVEMENT = "fb_mobile_achievement_unlocked";
        public static readonly string EVENT_ACHIEVED_LEVEL = "fb_mobile_level_achieved";
        public static readonly string EVENT_PAYMENT_INFO_AVAILABLE = "fb_payment_info_available";
        public static readonly string EVENT_COMPLETED_TUTORIAL = "fb_mobile_tutorial_completion";
    }
}
