using System;
using System.Collections.Generic;

/// <summary>
/// A float setting read through the global modifiers (see ModifiableHandle).
/// </summary>
[Serializable]
public class HandleFloat : ModifiableHandle
{
    public float defaultValue;

    [NonSerialized]
    private float lastValue = float.NaN;

    /// <summary>
    /// Raised with the value it had before the change.
    /// </summary>
    public event Action<float> OnValueChanged;

    public HandleFloat(float defaultValue, string name, Type owner) : base(name, owner)
    {
        this.defaultValue = defaultValue;
    }

    public HandleFloat(string name, Type owner) : this(0f, name, owner)
    {
    }

    /// <summary>
    /// controller is the one reading; the modifiers are global, so every controller reads the same.
    /// </summary>
    public float GetValue(MagicCustomController controller = null)
    {
        lastValue = ApplyNumeric(defaultValue, GetModifiers(null));
        return lastValue;
    }

    /// <summary>
    /// The value as if the modifiers of excluded were not applied.
    /// </summary>
    public float GetValueWithoutSpecificModifiers(MagicCustomController controller, List<GlobalDataModifier> excluded)
    {
        return ApplyNumeric(defaultValue, GetModifiers(excluded));
    }

    protected override void Refresh()
    {
        float previous = float.IsNaN(lastValue) ? defaultValue : lastValue;
        float current = GetValue();
        if (current != previous)
        {
            OnValueChanged?.Invoke(previous);
        }
    }
}
