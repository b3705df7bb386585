using System;
using System.Collections.Generic;

namespace Magic.StateMachine
{
    /// <summary>
    /// A state of a StateMachine, known by its tags. parentStateID and childstatesID are indices in
    /// the machine's states; a parent is active while one of its children is.
    /// </summary>
    [Serializable]
    public abstract class State : ICloneable
    {
        public int parentStateID = -1;
        public List<int> childstatesID = new List<int>();
        public List<string> tags = new List<string>();
        public StateMachine stateMachine;

        public StateMachine StateMachine => stateMachine;

        /// <summary>The controller of the machine that runs this state.</summary>
        public MagicCustomController controller => stateMachine.controller;

        /// <summary>True from the state's Enter to its Exit.</summary>
        public bool isActive { get; internal set; }

        /// <summary>The behaviour that this state drives, shown beside the state in the editor.</summary>
        public abstract UnityEngine.Object LinkedData { get; }

        public abstract object Clone();

        public bool HasTag(string tag)
        {
            return tags != null && tags.Contains(tag);
        }

        public virtual void LinkAllDependencies()
        {
        }

        public virtual void Init()
        {
        }

        public virtual void Enter()
        {
        }

        public virtual void UpdateState()
        {
        }

        public virtual void LateUpdateState()
        {
        }

        public virtual void FixedUpdateState()
        {
        }

        /// <summary>The fixed step of a state that an AI drives in place of the player's input.</summary>
        public virtual void FixedUpdatePlayerIAState()
        {
        }

        public virtual void Exit()
        {
        }

        public virtual void ReceiveMessage(System.Enum enumValue, object value = null)
        {
        }

        /// <summary>True when this state takes the transition to the tag over, so the machine does not leave it.</summary>
        public virtual bool TransitionOverride(string tag)
        {
            return false;
        }

        public virtual bool CanExitState(string nextStateTag)
        {
            return true;
        }

        /// <summary>Receives the parameter given to TransitionTo, before Enter.</summary>
        public virtual void GetTransitionParam(object param)
        {
        }
    }
}
