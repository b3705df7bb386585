using System;

/// <summary>
/// A bool setting read through the global modifiers (see ModifiableHandle): the last Bool
/// modifier that touches it sets it.
/// </summary>
[Serializable]
public class HandleBool : ModifiableHandle
{
    public bool defaultValue;

    [NonSerialized]
    private bool? lastValue;

    /// <summary>
    /// Raised with the new value.
    /// </summary>
    public event Action<bool> OnValueChanged;

    public HandleBool(bool defaultValue, string name, Type owner) : base(name, owner)
    {
        this.defaultValue = defaultValue;
    }

    public bool GetValue(MagicCustomController controller = null)
    {
        bool value = defaultValue;
        foreach (GlobalDataModifier.VariableModifier variableModifier in GetModifiers(null))
        {
            if (variableModifier.variableType == GlobalDataModifier.VariableModifier.VariableType.Bool && variableModifier.boolVariable != null)
            {
                value = variableModifier.boolVariable.boolValue;
            }
        }
        lastValue = value;
        return value;
    }

    protected override void Refresh()
    {
        bool previous = lastValue ?? defaultValue;
        bool current = GetValue();
        if (current != previous)
        {
            OnValueChanged?.Invoke(current);
        }
    }
}
