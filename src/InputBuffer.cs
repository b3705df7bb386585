using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the presses of a character for bufferDuration seconds, so that an input given a little
/// early is still used when the character can act on it; the oldest press is used first.
/// </summary>
public class InputBuffer : MagicBehavior, IOnUpdate
{
    public class InputData
    {
        public enum Direction
        {
            N,
            Neutral,
            Horizontal,
            Up,
            Down
        }

        public int inputType;
        public Direction direction;
        public float pressTime;
        /// <summary>Seconds between the previous press and this one.</summary>
        public float timeSincePreviousInput;
        public bool released;
    }

    public float bufferDuration = 0.2f;

    private readonly List<InputData> inputs = new List<InputData>();
    private float lastPressTime = float.NegativeInfinity;

    public int InputCount => inputs.Count;

    public void PressInput(int inputType, InputData.Direction direction = InputData.Direction.Neutral)
    {
        float now = Time.time;
        inputs.Add(new InputData
        {
            inputType = inputType,
            direction = direction,
            pressTime = now,
            timeSincePreviousInput = now - lastPressTime
        });
        lastPressTime = now;
    }

    /// <summary>Marks the buffered presses of the input as released; they are kept until used or old.</summary>
    public void ReleaseInput(int inputType)
    {
        for (int i = 0; i < inputs.Count; i++)
        {
            if (inputs[i].inputType == inputType)
            {
                inputs[i].released = true;
            }
        }
    }

    /// <summary>Takes the oldest buffered press out; null when there is none.</summary>
    public InputData ConsumeInput()
    {
        if (inputs.Count == 0)
        {
            return null;
        }
        InputData input = inputs[0];
        inputs.RemoveAt(0);
        return input;
    }

    public bool HasInput(int inputType)
    {
        return inputs.Exists(input => input.inputType == inputType);
    }

    /// <summary>Takes the oldest buffered press of the input out; false when there is none.</summary>
    public bool ConsumeInput(int inputType)
    {
        int index = inputs.FindIndex(input => input.inputType == inputType);
        if (index < 0)
        {
            return false;
        }
        inputs.RemoveAt(index);
        return true;
    }

    public void ClearBuffer()
    {
        inputs.Clear();
    }

    public void OnUpdate()
    {
        float now = Time.time;
        inputs.RemoveAll(input => now - input.pressTime > bufferDuration);
    }
}
