using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of HandleFloat, HandleInt and HandleBool: a default value that the modifiers of
/// GlobalDataModifierManager change. A modifier touches the handle when its touchedVariable is
/// the handle's name ("OwnerType/name") and the handle's tags pass its tag filters.
/// </summary>
[Serializable]
public abstract class ModifiableHandle
{
    private static readonly List<WeakReference<ModifiableHandle>> liveHandles = new List<WeakReference<ModifiableHandle>>();

    [SerializeField]
    private string handleName;
    public List<string> variableTags = new List<string>();

    public string HandleName => handleName;

    protected ModifiableHandle(string name, Type owner)
    {
        handleName = owner != null ? owner.Name + "/" + name : name;
        liveHandles.Add(new WeakReference<ModifiableHandle>(this));
    }

    /// <summary>
    /// For the modifier manager to call once its modifiers changed: every live handle whose value
    /// moved raises its OnValueChanged.
    /// </summary>
    public static void RefreshAll()
    {
        liveHandles.RemoveAll(reference => !reference.TryGetTarget(out _));
        ModifiableHandle[] handles = new ModifiableHandle[liveHandles.Count];
        for (int i = 0; i < handles.Length; i++)
        {
            liveHandles[i].TryGetTarget(out handles[i]);
        }
        foreach (ModifiableHandle handle in handles)
        {
            handle?.Refresh();
        }
    }

    /// <summary>
    /// Recomputes the value and raises OnValueChanged when it differs from the last one read.
    /// </summary>
    protected abstract void Refresh();

    /// <summary>
    /// The variable modifiers that touch this handle, in the manager's order, leaving out those of
    /// excluded.
    /// </summary>
    protected List<GlobalDataModifier.VariableModifier> GetModifiers(List<GlobalDataModifier> excluded)
    {
        List<GlobalDataModifier.VariableModifier> result = new List<GlobalDataModifier.VariableModifier>();
        GlobalDataModifierManager manager = SingletonMagic<GlobalDataModifierManager>.singleton;
        if (manager == null || manager.CurrentModifiers == null)
            return result;
        foreach (GlobalDataModifier modifier in manager.CurrentModifiers)
        {
            if (modifier == null || modifier.modifiers == null || (excluded != null && excluded.Contains(modifier)))
                continue;
            foreach (GlobalDataModifier.VariableModifier variableModifier in modifier.modifiers)
            {
                if (variableModifier.touchedVariable == handleName && PassesTags(variableModifier))
                {
                    result.Add(variableModifier);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Every tag the modifier requires is on the handle and none that it excludes.
    /// </summary>
    private bool PassesTags(GlobalDataModifier.VariableModifier variableModifier)
    {
        List<string> tags = variableTags ?? new List<string>();
        if (variableModifier.variableTagsFilter != null)
        {
            foreach (string tag in variableModifier.variableTagsFilter)
            {
                if (!tags.Contains(tag))
                    return false;
            }
        }
        if (variableModifier.excludeVariableTagsFilter != null)
        {
            foreach (string tag in variableModifier.excludeVariableTagsFilter)
            {
                if (tags.Contains(tag))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Applies numeric modifiers in order. Multiplication values are percentages of the running
    /// value, or of the default with applyToDefaultValue: 20 on 50 gives 60.
    /// </summary>
    protected static float ApplyNumeric(float defaultValue, List<GlobalDataModifier.VariableModifier> modifiers)
    {
        float value = defaultValue;
        foreach (GlobalDataModifier.VariableModifier variableModifier in modifiers)
        {
            if (variableModifier.variableType == GlobalDataModifier.VariableModifier.VariableType.Float)
            {
                value = ApplyOperation(variableModifier.floatVariable, value, defaultValue);
            }
            else if (variableModifier.variableType == GlobalDataModifier.VariableModifier.VariableType.Int)
            {
                GlobalDataModifier.IntVariableOperation operation = variableModifier.intVariable;
                if (operation == null)
                    continue;
                if (operation.operation == GlobalDataModifier.NumericOperation.Set)
                    value = operation.intValue;
                else if (operation.operation == GlobalDataModifier.NumericOperation.Addition)
                    value += operation.intValue;
                else if (operation.operation == GlobalDataModifier.NumericOperation.Multiplication)
                    value += operation.floatValue / 100f * value;
            }
        }
        return value;
    }

    /// <summary>
    /// Set replaces value, Addition adds to it, Multiplication adds a percentage of it (of
    /// defaultValue with applyToDefaultValue). Random list weights change the same way.
    /// </summary>
    public static float ApplyOperation(GlobalDataModifier.FloatVariableOperation operation, float value, float defaultValue)
    {
        if (operation == null)
            return value;
        if (operation.operation == GlobalDataModifier.NumericOperation.Set)
            return operation.value;
        if (operation.operation == GlobalDataModifier.NumericOperation.Addition)
            return value + operation.value;
        if (operation.operation == GlobalDataModifier.NumericOperation.Multiplication)
            return value + operation.value / 100f * (operation.applyToDefaultValue ? defaultValue : value);
        return value;
    }
}
