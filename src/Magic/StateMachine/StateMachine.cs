using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.StateMachine
{
    /// <summary>
    /// Runs one state of its list at a time, with the state's parents: enters the default state on
    /// start, updates the active states each frame and moves between them by tag.
    /// </summary>
    public class StateMachine : MagicBehavior, IOnAwake, IOnStart, IOnUpdate, IOnFixedUpdate
    {
        [SerializeReference]
        public List<State> states = new List<State>();
        public string defaultState;

        /// <summary>While false, only forced transitions change the state.</summary>
        public bool GlobalCanChangeState { get; set; } = true;

        private readonly List<State> activeStates = new List<State>();
        private State currentState;
        private State previousState;

        public State CurrentState => currentState;

        public void OnAwake()
        {
            for (int i = 0; i < states.Count; i++)
            {
                states[i].stateMachine = this;
            }
            for (int i = 0; i < states.Count; i++)
            {
                states[i].LinkAllDependencies();
                states[i].Init();
            }
        }

        public void OnStart()
        {
            if (currentState == null && states.Count > 0)
            {
                State first = string.IsNullOrEmpty(defaultState) ? states[0] : GetState(defaultState);
                if (first != null)
                {
                    ChangeState(first, null);
                }
            }
        }

        public void OnUpdate()
        {
            ForEachActive(state => state.UpdateState());
        }

        private void LateUpdate()
        {
            ForEachActive(state => state.LateUpdateState());
        }

        public void OnFixedUpdate()
        {
            ForEachActive(state => state.FixedUpdateState());
        }

        /// <summary>
        /// Runs the call on each active state, parent first, and stops when a state changed the
        /// machine's state, so a state left this frame is not updated.
        /// </summary>
        private void ForEachActive(Action<State> call)
        {
            State current = currentState;
            State[] active = activeStates.ToArray();
            for (int i = 0; i < active.Length && currentState == current; i++)
            {
                call(active[i]);
            }
        }

        /// <summary>The first state that has the tag; null when there is none.</summary>
        public State GetState(string tag)
        {
            return states.Find(state => state.HasTag(tag));
        }

        public bool IsStateActive(string tag)
        {
            return activeStates.Exists(state => state.HasTag(tag));
        }

        public string GetPreviousStateName()
        {
            return previousState != null && previousState.tags.Count > 0 ? previousState.tags[0] : "";
        }

        /// <summary>
        /// Leaves the current state for the state with the tag, handing it the parameter. The
        /// current state may refuse (CanExitState) or take the transition over, and the Dead state
        /// is not left; force ignores all of these and GlobalCanChangeState.
        /// </summary>
        public bool TransitionTo(string tag, object param = null, bool force = false)
        {
            State next = GetState(tag);
            if (next == null)
            {
                Debug.LogWarning("StateMachine " + name + " : no state " + tag);
                return false;
            }
            if (!force && currentState != null)
            {
                if (!GlobalCanChangeState || currentState.tags.Contains("Dead") || currentState.TransitionOverride(tag) || !currentState.CanExitState(tag))
                {
                    return false;
                }
            }
            ChangeState(next, param);
            return true;
        }

        private void ChangeState(State next, object param)
        {
            List<State> chain = new List<State>();
            for (State state = next; state != null; state = state.parentStateID >= 0 && state.parentStateID < states.Count ? states[state.parentStateID] : null)
            {
                chain.Insert(0, state);
            }
            for (int i = activeStates.Count - 1; i >= 0; i--)
            {
                if (!chain.Contains(activeStates[i]) || activeStates[i] == next)
                {
                    activeStates[i].isActive = false;
                    activeStates[i].Exit();
                    activeStates.RemoveAt(i);
                }
            }
            previousState = currentState;
            currentState = next;
            for (int i = 0; i < chain.Count; i++)
            {
                if (!activeStates.Contains(chain[i]))
                {
                    activeStates.Add(chain[i]);
                    if (chain[i] == next)
                    {
                        next.GetTransitionParam(param);
                    }
                    chain[i].isActive = true;
                    chain[i].Enter();
                }
            }
        }
    }
}
