// Stands in for the device plug-in's native dialog: printed, and answered by the player pressing a button by its label.
using System;
using System.Collections.Generic;

public class MNPopup
{
    // The dialogs on screen, the last on top; the player answers through Press.
    public static readonly List<MNPopup> _open = new List<MNPopup>();

    public readonly string title, message;
    readonly List<KeyValuePair<string, Action>> _actions = new List<KeyValuePair<string, Action>>();

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string label, Action callback)
    {
        _actions.Add(new KeyValuePair<string, Action>(label, callback));
    }

    // Only the player's Press closes a dialog here, so the dismiss callback is never called.
    public void AddDismissListener(Action callback)
    {
    }

    public void Show()
    {
        List<string> labels = new List<string>();
        foreach (KeyValuePair<string, Action> a in _actions)
            labels.Add(a.Key);
        Console.WriteLine("[popup] " + title + ": " + message + " [" + string.Join("|", labels) + "]");
        _open.Add(this);
    }

    // Presses the top dialog's button with this label (any case); false when there is no such button.
    public static bool Press(string label)
    {
        if (_open.Count == 0)
            return false;
        MNPopup top = _open[_open.Count - 1];
        foreach (KeyValuePair<string, Action> a in top._actions)
        {
            if (string.Equals(a.Key, label, StringComparison.OrdinalIgnoreCase))
            {
                _open.Remove(top);
                if (a.Value != null)
                    a.Value();
                return true;
            }
        }
        return false;
    }
}
