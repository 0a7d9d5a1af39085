/*
 * Pairs a game event type with an action, enabled by default.
 */
using System;

[Serializable]
public class cEvent
{
    public GameEventType type;

    public GameEventAction action;

    [NonSerialized]
    public bool enabled;

    public cEvent()
    {
        enabled = true;
    }
}
