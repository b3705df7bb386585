using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of changes to the game's tuning: variable modifiers change the handles named by their
/// touchedVariable, random list modifiers change the weights and active state of tagged list
/// entries. It acts while GlobalDataModifierManager holds it.
/// </summary>
public class GlobalDataModifier : GameData
{
    /// <summary>
    /// The callers spell the same three operations in several ways.
    /// </summary>
    public enum NumericOperation
    {
        Set,
        Addition,
        Multiplication,
        Div,
        Add = Addition,
        ADD = Addition,
        Mult = Multiplication,
        MULTIPLY = Multiplication
    }

    [Serializable]
    public class FloatVariableOperation
    {
        public NumericOperation operation = NumericOperation.Addition;
        public float value;
        public bool applyToDefaultValue;
    }

    [Serializable]
    public class IntVariableOperation
    {
        public NumericOperation operation = NumericOperation.Addition;
        public int intValue;
        /// <summary>
        /// The percentage used by Multiplication.
        /// </summary>
        public float floatValue;
    }

    [Serializable]
    public class BoolVariableOperation
    {
        public bool boolValue;
    }

    [Serializable]
    public class VariableModifier
    {
        public enum VariableType
        {
            Float,
            Int,
            Bool,
            FLOAT = Float,
            INT = Int,
            BOOL = Bool
        }

        /// <summary>
        /// The handle's name, "OwnerType/name".
        /// </summary>
        public string touchedVariable;
        public VariableType variableType;
        public List<string> variableTagsFilter = new List<string>();
        public List<string> excludeVariableTagsFilter = new List<string>();
        public FloatVariableOperation floatVariable = new FloatVariableOperation();
        public IntVariableOperation intVariable = new IntVariableOperation();
        public BoolVariableOperation boolVariable = new BoolVariableOperation();
    }

    [Serializable]
    public class RandomListModifier
    {
        public List<string> randomListTagFilter = new List<string>();
        public bool changeWeight;
        public FloatVariableOperation weightChangeParameters = new FloatVariableOperation();
        public bool changeActiveState;
        public BoolVariableOperation newActiveState = new BoolVariableOperation();
    }

    public string description;
    /// <summary>
    /// Kept by the manager in PermanentModifiers: it outlives the run.
    /// </summary>
    public bool permanentModifier;
    /// <summary>
    /// Built at run time, not an asset: it is not saved by reference.
    /// </summary>
    public bool isRuntimeTemporary;
    public List<VariableModifier> modifiers = new List<VariableModifier>();
    public List<RandomListModifier> randomListModifiers = new List<RandomListModifier>();
}
