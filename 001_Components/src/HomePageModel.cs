/*
 * Holds the home page's selected panel index, starting at 1 and set by each HomeTabEvent.
 */
using Components.Framework;
using UnityEngine;

public class HomePageModel : BaseModel 
{
    public BindableProperty<int> PanelIndex { get; } = new BindableProperty<int>(1);

    public override void Init()
    {
        this.RegisterEvent<HomeTabEvent>(e => PanelIndex.Value = e.m_panelIndex);
    }
}
