using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the active GlobalDataModifiers, in the order they were added; a modifier may be held
/// more than once and then applies once per copy. Every change makes the handles recompute.
/// </summary>
public class GlobalDataModifierManager : SingletonMagic<GlobalDataModifierManager>
{
    public List<GlobalDataModifier> CurrentModifiers { get; private set; } = new List<GlobalDataModifier>();
    /// <summary>
    /// The permanent modifiers among CurrentModifiers, for the save.
    /// </summary>
    public List<GlobalDataModifier> PermanentModifiers { get; private set; } = new List<GlobalDataModifier>();

    private readonly Dictionary<string, Action> onModifiersListChange = new Dictionary<string, Action>();

    public void AddModifier(GlobalDataModifier modifier)
    {
        if (modifier == null)
            return;
        CurrentModifiers.Add(modifier);
        if (modifier.permanentModifier)
            PermanentModifiers.Add(modifier);
        OnChanged(modifier);
    }

    /// <summary>
    /// Adds modifier only if it is not held yet.
    /// </summary>
    public void AddUniqueModifier(GlobalDataModifier modifier)
    {
        if (modifier != null && !CurrentModifiers.Contains(modifier))
            AddModifier(modifier);
    }

    /// <summary>
    /// Removes every copy of modifier, or only one with removeAllCopies false.
    /// </summary>
    public void RemoveModifier(GlobalDataModifier modifier, bool removeAllCopies = true)
    {
        if (modifier == null || !CurrentModifiers.Contains(modifier))
            return;
        do
        {
            CurrentModifiers.Remove(modifier);
            PermanentModifiers.Remove(modifier);
        }
        while (removeAllCopies && CurrentModifiers.Contains(modifier));
        OnChanged(modifier);
    }

    /// <summary>
    /// callback runs whenever a modifier touching touchedVariable is added or removed.
    /// </summary>
    public void RegisterOnModifiersListChange(string touchedVariable, Action callback, bool register)
    {
        onModifiersListChange.TryGetValue(touchedVariable, out Action current);
        current = register ? current + callback : current - callback;
        if (current == null)
            onModifiersListChange.Remove(touchedVariable);
        else
            onModifiersListChange[touchedVariable] = current;
    }

    private void OnChanged(GlobalDataModifier modifier)
    {
        ModifiableHandle.RefreshAll();
        if (modifier.modifiers == null)
            return;
        List<Action> toCall = new List<Action>();
        foreach (GlobalDataModifier.VariableModifier variableModifier in modifier.modifiers)
        {
            if (variableModifier != null && variableModifier.touchedVariable != null
                && onModifiersListChange.TryGetValue(variableModifier.touchedVariable, out Action callback)
                && !toCall.Contains(callback))
            {
                toCall.Add(callback);
            }
        }
        foreach (Action callback in toCall)
            callback();
    }
}
