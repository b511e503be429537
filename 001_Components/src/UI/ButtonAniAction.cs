using UnityEngine.UI;

namespace UI.Common
{
    /// <summary>
    /// The game's animated button (HomePage's start button).
    /// </summary>
    public class ButtonAniAction : Button
    {
    }
}
