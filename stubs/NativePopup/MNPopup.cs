// Stand-in for the native popup plug-in's MNPopup: the alert is shown in the log and stays open until one of its buttons is pressed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MNPopup
{
    /// <summary>The stand-in's own: the popups shown and not yet answered, oldest first; cleared by EngineLoop.Reset.</summary>
    public static readonly List<MNPopup> Open = new List<MNPopup>();

    readonly string title, message;
    readonly List<KeyValuePair<string, Action>> actions = new List<KeyValuePair<string, Action>>();

    static MNPopup()
    {
        EngineLoop.OnReset += Open.Clear;
    }

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string title, Action callback)
    {
        actions.Add(new KeyValuePair<string, Action>(title, callback));
    }

    public void Show()
    {
        Open.Add(this);
        Debug.Log(string.Format("Popup \"{0}\": {1} [{2}]", title, message, string.Join("] [", actions.Select(a => a.Key))));
    }

    /// <summary>The stand-in's own: presses the button with this title, which closes the popup and runs its action.</summary>
    public void Press(string buttonTitle)
    {
        Action action = actions.First(a => a.Key == buttonTitle).Value;
        Open.Remove(this);
        if (action != null)
        {
            action();
        }
    }
}
