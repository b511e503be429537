using System.Collections.Generic;
using Components.Framework;
using UnityEngine;

public enum ActionType
{
    CHANGE_SELECTED,
    CHANGE_USER
}

/// <summary>
/// One entry of the face library, sent when it is selected or its photo changes.
/// </summary>
public class FaceItem : IEvent
{
    /// <summary>
    /// Key of the entry in GlobalData's face library.
    /// </summary>
    public string m_id;

    public ActionType m_ActionType;

    /// <summary>
    /// Time ranges in which this face was found.
    /// </summary>
    public List<Vector2> m_times;
}
