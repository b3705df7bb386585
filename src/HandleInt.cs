using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An int setting read through the global modifiers (see ModifiableHandle); the modified value is
/// rounded.
/// </summary>
[Serializable]
public class HandleInt : ModifiableHandle
{
    public int defaultValue;

    [NonSerialized]
    private int? lastValue;

    /// <summary>
    /// Raised with the new value.
    /// </summary>
    public event Action<int> OnValueChanged;

    public HandleInt(int defaultValue, string name, Type owner) : base(name, owner)
    {
        this.defaultValue = defaultValue;
    }

    public int GetValue(MagicCustomController controller = null)
    {
        lastValue = Mathf.RoundToInt(ApplyNumeric(defaultValue, GetModifiers(null)));
        return lastValue.Value;
    }

    public int GetValueWithoutSpecificModifiers(MagicCustomController controller, List<GlobalDataModifier> excluded)
    {
        return Mathf.RoundToInt(ApplyNumeric(defaultValue, GetModifiers(excluded)));
    }

    protected override void Refresh()
    {
        int previous = lastValue ?? defaultValue;
        int current = GetValue();
        if (current != previous)
        {
            OnValueChanged?.Invoke(current);
        }
    }
}
