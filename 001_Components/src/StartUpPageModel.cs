/*
 * Exposes start-up progress, starting at 0, which follows the Progress value of each
 * ProgressEvent.
 */
using Components.Framework;
using System;
using UnityEngine;

public class StartUpPageModel : BaseModel 
{
    public BindableProperty<int> Progress { get; } = new BindableProperty<int>(0);

    public override void Init()
    {
        this.RegisterEvent<ProgressEvent>(e => Progress.Value = e.Progress);
    }
}
