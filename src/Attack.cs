using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One attack of an attack set: its data, picked by the controller's flags.
/// </summary>
public class Attack : GameData
{
    /// <summary>
    /// A game action that the attack runs timeOffset seconds after it starts.
    /// </summary>
    [Serializable]
    public class TimedGameAction
    {
        public GameAction assetReference;
        public float timeOffset;
    }

    [Serializable]
    public class TimedUpdatableGameAction
    {
        public UpdatableGameAction assetReference;
        public float timeOffset;
    }

    /// <summary>
    /// An animator parameter that the attack sets when it starts.
    /// </summary>
    [Serializable]
    public class AnimatorParameter
    {
        public enum ParameterType
        {
            Float,
            Int,
            Bool,
            Trigger
        }

        public string parameterName;
        public ParameterType type;
        public float floatValue;
        public int intValue;
        public bool boolValue;

        public void ChangeParameter(ControllerAnimation anim)
        {
            Animator animator = anim ? anim.Animator : null;
            if (animator == null || string.IsNullOrEmpty(parameterName))
                return;
            switch (type)
            {
                case ParameterType.Float:
                    animator.SetFloat(parameterName, floatValue);
                    break;
                case ParameterType.Int:
                    animator.SetInteger(parameterName, intValue);
                    break;
                case ParameterType.Bool:
                    animator.SetBool(parameterName, boolValue);
                    break;
                case ParameterType.Trigger:
                    animator.SetTrigger(parameterName);
                    break;
            }
        }
    }

    public class AttackData : GameData
    {
        public enum AttackType
        {
            Melee,
            Projectile
        }

        public AttackType type;
        public HandleFloat damageHandle = new HandleFloat(10f, "Damage", typeof(AttackData));
        /// <summary>
        /// Seconds the attack lasts.
        /// </summary>
        public HandleFloat durationHandle = new HandleFloat(0.5f, "Duration", typeof(AttackData));
        /// <summary>
        /// When above zero, the animation is scaled to last this long instead of its own length.
        /// </summary>
        public float overrideDuration = -1f;
        /// <summary>
        /// Seconds before the fight component may attack again once this attack has ended.
        /// </summary>
        public float cooldown;
        public ClassicFightComponent.CancelType cancelableBy = ClassicFightComponent.CancelType.ALL;

        public bool playAttackAnimation = true;
        public string colsAnimationStateName;
        public string visualAnimationStateName;
        public int visualAnimationLayerIndex;
        public bool scaleAnimDuration;
        public AnimatorParameter[] visualAnimationAnimatorParam = new AnimatorParameter[0];

        public AttackSubBehaviorData[] allPossibleSubBehaviorData = new AttackSubBehaviorData[0];
        public TimedGameAction[] allGameActions = new TimedGameAction[0];
        public TimedUpdatableGameAction[] allUpdatableGameActions = new TimedUpdatableGameAction[0];

        public bool overrideOnApplyDamageGroup;
        public OnReceiveDamageActionGroup overrideApplyDGroup;
        public OnReceiveDamageActionGroup actionsToAdd;
        public OnReceiveDamageActionGroup actionOnKillToAdd;
        public List<GameAction> singleActionsToAdd = new List<GameAction>();

        public float Duration(MagicCustomController controller)
        {
            float overridden = GetOverrideDuration(controller);
            return overridden > 0 ? overridden : durationHandle.GetValue(controller);
        }

        public float GetOverrideDuration(MagicCustomController controller)
        {
            return overrideDuration;
        }
    }

    [Serializable]
    public class Couple : FlagDataCouple<AttackData>
    {
    }

    [Serializable]
    public class AttackFlagToData : FlagToDataList<AttackData, Couple>
    {
    }

    public AttackFlagToData allData = new AttackFlagToData();

    public AttackData CurrentData => allData.CurrentData;

    /// <summary>
    /// How many times this attack was picked.
    /// </summary>
    public int TimesChosen { get; private set; }

    public void ChooseMe()
    {
        TimesChosen++;
    }
}
