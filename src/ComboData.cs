using System;
using System.Collections.Generic;
using System.Linq;
using Magic.Helpers;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
using Sirenix.OdinInspector.Editor;
using Sirenix.OdinInspector;
#endif

public class ComboData : GameData
{
    #region Combo Element.
    [Serializable]
    public class ComboElement
    {
        #region Data

        public enum InputComboType
        {
            Attack = 0,
            Special,
            Mana,
            Variable
        }

        [HandlePreviousName("manaCost")]
        public HandleFloat manaCostHandle                     = new HandleFloat(0, "manaCost", typeof(ComboData));

        public int RealInputIndex
        {
            get
            {
                switch (inputType)
                {
                    case InputComboType.Attack:     return 4;
                    case InputComboType.Special:    return 19;
                    case InputComboType.Mana:       return 21;
                    case InputComboType.Variable:   return -1;
                    default:                        return 4;
                }
            }
        }

        [Space]
        public List<ComboElement> nextPossibleInput = new List<ComboElement>();

        [Space]
        public InputComboType inputType;
        public InputBuffer.InputData.Direction inputDirection;

        public bool wait;

        [AttackSetTypeOdinAttribute]
        public int AttackSetIndex;
        public int AttackIndex;
        [System.Obsolete("This field is obsolete, use manaCostHandle.GetValue() instead")]
        public float manaCost;

        public bool restWeaponAttack;
        [AttackSetTypeOdinAttribute]
        public int restAttackSetIndex;
        public int restAttackIndex;

        public bool ligthDisplay;

        private bool IsCorrectInput(int inputTypeToTest)
        {
            // If its a variable input, test both special and mana
            if (inputType == InputComboType.Variable)
            {
                return (inputTypeToTest == 19 || inputTypeToTest == 21);
            }
            else
            {
                return RealInputIndex == inputTypeToTest;
            }
           
        }

        public bool MatchWithInput(InputBuffer.InputData inputData, bool chooseDefault, float waitTime, List<PlayerMeleeFightComponent.CoolDownOnAttack> disabledAttacks, float availableMana, bool needTotalMana, bool ignoreManaCost, bool isRestAtk)
        {
            if (! IsCorrectInput((int)inputData.inputType)) { return false; }
            if (! IsMatchingDirection(inputData, chooseDefault)) { return false; }

            if (! IsMatchingWait(inputData, chooseDefault, waitTime)) { return false; }
            if (! IsNotInDisabledAttack(disabledAttacks, isRestAtk)) { return false; }
            if (!ignoreManaCost && !IsMatchingMana(availableMana, needTotalMana)) { return false; }

            return true;
        }

        private bool IsMatchingWait(InputBuffer.InputData inputData, bool chooseDefault, float waitTime)
        {
            return ((chooseDefault == true && wait == false) || (wait == true && inputData.timeSincePreviousInput >= waitTime || wait == false && inputData.timeSincePreviousInput < waitTime));
        }

        private bool IsMatchingMana(float availableMana, bool needTotalMana)
        {
            if (PlayerSpawner.AtLeastOneSpawnedPlayer())
            {
                return ((manaCostHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller) == 0 || needTotalMana == true) && availableMana >= manaCostHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller) || manaCostHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller) != 0 && needTotalMana == false && availableMana != 0);
            }
            return false;
        }

        private bool IsMatchingDirection(InputBuffer.InputData inputData, bool chooseDefault)
        {
            return (chooseDefault == true && inputDirection == InputBuffer.InputData.Direction.N || inputDirection == inputData.direction);
        }

        private bool IsNotInDisabledAttack(List<PlayerMeleeFightComponent.CoolDownOnAttack> disabledAttacks, bool isRestAtk)
        {
            for (int i = 0; i < disabledAttacks.Count; i++)
            {
                if (IsGoodAtkIndex(disabledAttacks[i], isRestAtk))
                {
                    if (disabledAttacks[i].isChargeCD)
                    {
                        if(disabledAttacks[i].cooldown > 0f)
                        {
                            return false;
                        }
                        else if(disabledAttacks[i].nbCurrentCharge >= disabledAttacks[i].nbMaxCharge)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool IsGoodAtkIndex(PlayerMeleeFightComponent.CoolDownOnAttack coolDownOnAttack, bool isRestAtk)
        {
            if (isRestAtk)
            {
                return coolDownOnAttack.AttackIndex == restAttackIndex && coolDownOnAttack.AttackSetIndex == restAttackSetIndex;
            }
            else
            {
                return coolDownOnAttack.AttackIndex == AttackIndex && coolDownOnAttack.AttackSetIndex == AttackSetIndex;
            }
        }

        #endregion
    }
    #endregion

    #region Data
    #endregion

    protected ComboElement currentComboElment;

    public List<ComboElement> comboList = new List<ComboElement>();
    public int frameWaitTime = 10;
    [Tooltip("Take no directional input if no matching input find in combo.")]
    public bool defaultIfNoMatch = true;

    public float WaitTimeSecond
    {
        get
        {
            return frameWaitTime * Time.fixedDeltaTime;
        }
    }


    public ComboElement GetNextComboElement(InputBuffer.InputData data, ComboElement currentComboElement, List<PlayerMeleeFightComponent.CoolDownOnAttack> disabledAttacks, float availableMana, bool needTotalMana, bool ignoreManaCost, bool isRestAtk)
    {
        ComboElement next = null;
        if(currentComboElement == null)
        {
            next = GetBaseCombotElement(data, disabledAttacks, availableMana, needTotalMana, ignoreManaCost, isRestAtk);
        }
        else
        {
            for (int i = 0; i < currentComboElement.nextPossibleInput.Count; i++)
            {
                if (currentComboElement.nextPossibleInput[i].MatchWithInput(data, defaultIfNoMatch ? next == null : false, WaitTimeSecond, disabledAttacks, availableMana, needTotalMana, ignoreManaCost, isRestAtk))
                {
                    next = currentComboElement.nextPossibleInput[i];
                }
            }
            //if we didn't find a combo link from current combo, parse it from the base
            if (next == null)
            {
                next = GetBaseCombotElement(data, disabledAttacks, availableMana, needTotalMana, ignoreManaCost, isRestAtk);
            }
        }
        

        return next;
    }



    private ComboElement GetBaseCombotElement(InputBuffer.InputData data, List<PlayerMeleeFightComponent.CoolDownOnAttack> disabledAttacks, float availableMana, bool needTotalMana, bool ignoreManaCost, bool isRestAtk)
    {
        ComboElement next = null;
        for (int i = 0; i < comboList.Count; i++)
        {
            if (comboList[i].MatchWithInput(data, defaultIfNoMatch ? next == null : false, WaitTimeSecond, disabledAttacks, availableMana, needTotalMana, ignoreManaCost, isRestAtk))
            {
                next = comboList[i];
            }
        }
        return next;
    }


    

    public class AttackDescription
    {
        public int AttackSetIndex;
        public int AttackIndex;
    }

    #region GridViewer
    public Color listfirstColor     = new Color(0.8f, 0.97f, 0.94f);
    public Color listSecondColor    = new Color(1f, 0.98f, 0.73f);
    private void BeginDrawListElement(int index)
    {
        GUI.backgroundColor = index % 2 == 0 ? listfirstColor : listSecondColor;
    }

    private void EndDrawListElement(int index)
    {
        GUI.backgroundColor = Color.white;
    }
    #endregion
}
