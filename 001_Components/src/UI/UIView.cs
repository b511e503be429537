using Components.Framework.ECS;

namespace Components.UI
{
    /// <summary>
    /// Base of the screens (HomePage).
    /// </summary>
    public class UIView : Entity
    {
    }
}
