// Stand-in for Simple Scroll Snap (Daniel Lochner's asset, not available here): the panels are the children
// of Content; going to a panel centres it at once (no scrolling animation), selects it and raises OnPanelSelected.
using UnityEngine;
using UnityEngine.Events;

namespace DanielLochner.Assets.SimpleScrollSnap
{
    public class SimpleScrollSnap : MonoBehaviour
    {
        /// <summary>The scroll view's content, whose children are the panels.</summary>
        public Transform Content;

        public UnityEvent<int> OnPanelSelected = new UnityEvent<int>();

        public int CenteredPanel { get; private set; }

        public void GoToPanel(int panelNumber)
        {
            var panel = Content.m_Children[panelNumber];
            Content.localPosition = new Vector3(-panel.localPosition.x, -panel.localPosition.y, Content.localPosition.z);
            CenteredPanel = panelNumber;
            OnPanelSelected.Invoke(panelNumber);
        }
    }
}
