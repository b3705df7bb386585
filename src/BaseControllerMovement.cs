using System.Collections.Generic;

/// <summary>
/// A movement whose speed status effects and zones change: flat speed modifiers add to the
/// multiplier, multiplier modifiers multiply it, and GlobalMoveMultiplier adds to it.
/// </summary>
public class BaseControllerMovement : ControllerMovement
{
    public class SpeedModifier
    {
        /// <summary>The modifier's value; callers change it while it is applied.</summary>
        public float newVal;
        public bool multiplier;
    }

    public float GlobalMoveMultiplier { get; set; } = 1f;

    private readonly List<SpeedModifier> speedModifiers = new List<SpeedModifier>();

    protected override float SpeedMultiplier
    {
        get
        {
            float added = 0f;
            float multiplied = 1f;
            foreach (SpeedModifier modifier in speedModifiers)
            {
                if (modifier.multiplier)
                {
                    multiplied *= modifier.newVal;
                }
                else
                {
                    added += modifier.newVal;
                }
            }
            return UnityEngine.Mathf.Max(0f, (GlobalMoveMultiplier + added) * multiplied);
        }
    }

    public SpeedModifier AddSpeedMod(float value)
    {
        SpeedModifier modifier = new SpeedModifier { newVal = value };
        speedModifiers.Add(modifier);
        return modifier;
    }

    public SpeedModifier AddSpeedMultiplierMod(float value)
    {
        SpeedModifier modifier = new SpeedModifier { newVal = value, multiplier = true };
        speedModifiers.Add(modifier);
        return modifier;
    }

    public void RemoveSpeedMod(SpeedModifier modifier)
    {
        speedModifiers.Remove(modifier);
    }

    /// <summary>Removes the last flat modifier added with the value.</summary>
    public void RemoveSpeedMod(float value)
    {
        int index = speedModifiers.FindLastIndex(m => !m.multiplier && m.newVal == value);
        if (index >= 0)
        {
            speedModifiers.RemoveAt(index);
        }
    }

    public void RemoveSpeedMultiplierMod(SpeedModifier modifier)
    {
        speedModifiers.Remove(modifier);
    }

    public void EnablePhysicCollider(bool enable)
    {
        foreach (UnityEngine.Collider2D col in physicColComps)
        {
            if (col != null)
            {
                col.enabled = enable;
            }
        }
    }
}
