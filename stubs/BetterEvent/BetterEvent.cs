// Stand-in for BetterEvent (an inspector event package): a struct holding a list of actions that the scene fills.
using System;
using System.Collections.Generic;

public struct BetterEvent
{
    private List<Action> m_Actions;

    public void AddListener(Action action) => (m_Actions ??= new List<Action>()).Add(action);

    public void Invoke()
    {
        if (m_Actions == null) return;
        foreach (var action in m_Actions.ToArray()) action();
    }
}
