/*
 * Keeps the home screen's tab toggles and its snapping scroll view in step through HomeTabEvent
 * and a HomePageModel. When a toggle turns on, or the scroll view settles on a panel, the page
 * sends a HomeTabEvent with the panel index. Changes to the model's PanelIndex call
 * OnPanelIndexChange, which scrolls to that panel if it is not already centred and turns its
 * toggle on. Tab indices come from the toggle names, so the toggles and panels must agree on 0, 1
 * and 2.
 */
using Components.Extensions;
using Components.Framework;
using Components.Framework.ECS;
using Components.Logger;
using Components.UI;
using DanielLochner.Assets.SimpleScrollSnap;
using System.Collections.Generic;
using Tools.Components.Framework;
using UI.Common;
using UnityEngine;
using UnityEngine.UI;
using Log = Components.Logger.Log;

public class HomePage : UIView
{
    public SimpleScrollSnap m_SimpleScrollSnap;

    public ToggleGroup m_tabToggleGroup;

    public ButtonAniAction m_startButton;

    private Dictionary<int, Toggle> m_tabToggles = new Dictionary<int, Toggle>();

    private HomePageModel m_HomePageModel;

    protected override void Awake()
    {
        base.Awake();
        Toggle[] componentsInChildren = m_tabToggleGroup.GetComponentsInChildren<Toggle>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            // Declared inside the loop, so each listener captures its own toggle rather than the
            // last one.
            Toggle toggle = componentsInChildren[i];
            toggle.onValueChanged.AddListener(delegate (bool stat)
            {
                onToggleValueChanged(toggle, stat);
            });
            m_tabToggles[ToggleIndex(toggle)] = toggle;
        }
        m_HomePageModel = new HomePageModel();
        m_HomePageModel.PanelIndex.Register(OnPanelIndexChange);
        m_SimpleScrollSnap.OnPanelSelected.AddListener(OnPanelSelectChange);
        m_startButton.onClick.AddListener(StartGameButtonClick);
    }

    private void OnPanelSelectChange(int index)
    {
        // Sends CenteredPanel and ignores the index argument.
        this.SendEvent(new HomeTabEvent(m_SimpleScrollSnap.CenteredPanel));
    }

    private void OnPanelIndexChange(int index)
    {
        Log.I(index + ":" + m_SimpleScrollSnap.CenteredPanel);
        if (m_SimpleScrollSnap.CenteredPanel != index)
        {
            m_SimpleScrollSnap.GoToPanel(index);
        }
        // Throws KeyNotFoundException for an index that no toggle was registered under in Awake.
        m_tabToggles[index].isOn = true;
    }

    private void onToggleValueChanged(Toggle toggle, bool stat)
    {
        if (stat)
        {
            this.SendEvent(new HomeTabEvent(ToggleIndex(toggle)));
        }
    }

    private int ToggleIndex(Toggle toggle)
    {
        // Names other than Tab1 to Tab3 fall back to 1, so such toggles overwrite the second tab's
        // entry in m_tabToggles.
        int result = 1;
        switch (toggle.name)
        {
            case "Tab1":
                result = 0;
                Log.I("Tab1");
                break;
            case "Tab2":
                result = 1;
                Log.I("Tab2");
                break;
            case "Tab3":
                result = 2;
                Log.I("Tab3");
                break;
        }
        return result;
    }

    private void StartGameButtonClick()
    {
    }
}
