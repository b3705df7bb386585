using System;
using System.Collections.Generic;
using Magic.Gameplay.GameRun;
using Magic.Gameplay.GameRun.Challenges;
using Magic.Helpers;
using UnityEngine;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// The life of a run (its state, run timer, end-of-run challenges and timed actions) and the hub
    /// of the game run events: an event sent reaches the listener master and every callback
    /// registered under the event's name.
    /// </summary>
    public class GameRunManager : SingletonNoEdit<GameRunManager>
    {
        public enum EGameRunState
        {
            NotStarted,
            Running,
            /// <summary>
            /// Never entered: OnPause only stops the run timer, so resuming is not seen as a new run.
            /// </summary>
            Pause,
            Ended,

            // The other names that callers give the same states.
            NONE = NotStarted,
            NOT_STARTED = NotStarted,
            OPEN = NotStarted,
            Restart = NotStarted,
            BackToHub = NotStarted,
            InRun = Running,
            InProgress = Running,
            Started = Running,
            Game = Running,
            Acts = Running,
            NEW_RUN = Running,
            LOAD_RUN = Running,
            ENDED = Ended,
            GameOver = Ended,
            Loss = Ended,
            Victory = Ended,
            Breakroom = Ended
        }

        /// <summary>
        /// A callback that fires once, when the run timer reaches its time.
        /// </summary>
        public class TimeAction
        {
            public enum EBehavior
            {
                /// <summary>The time is a run timer value.</summary>
                RUN_TIMER,
                /// <summary>The time is counted on the run timer from the registration.</summary>
                FROM_REGISTRATION
            }

            public readonly Action<float> callback;
            public readonly float triggerTime;

            public TimeAction(Action<float> callback, float triggerTime)
            {
                this.callback = callback;
                this.triggerTime = triggerTime;
            }
        }

        public GameRunManagerData endOfRunData;

        protected List<EndOfGameRunChallenge> endOfRunChallenges = new List<EndOfGameRunChallenge>();

        /// <summary>
        /// Invoked by the subclass when the player has spawned and can play.
        /// </summary>
        public Action OnPlayerSpawnedAndPlayable;

        public event Action OnRunStart;
        public event Action OnRunEnd;

        private EGameRunState currentState = EGameRunState.NotStarted;
        private Action<EGameRunState, EGameRunState> onGameRunState;
        private readonly Dictionary<string, Action<GameRunEvent>> eventListeners = new Dictionary<string, Action<GameRunEvent>>();
        private readonly List<TimeAction> timeActions = new List<TimeAction>();
        private readonly List<TimeAction> reachedTimeActions = new List<TimeAction>();
        private bool isPaused;
        private float currentRunTimer;

        public List<EndOfGameRunChallenge> EndOfRunChallenges => endOfRunChallenges;

        /// <summary>
        /// Setting it tells the RegisterOnGameRunState callbacks, with the old and the new state,
        /// when it changes.
        /// </summary>
        public EGameRunState CurrentState
        {
            get => currentState;
            protected set
            {
                EGameRunState oldState = currentState;
                currentState = value;
                if (oldState != value)
                    onGameRunState?.Invoke(oldState, value);
            }
        }

        /// <summary>
        /// Kept in the player's data as it runs, so a floor entered between two saves is stamped
        /// in the run's statistics with the time of its entry.
        /// </summary>
        public float CurrentRunTimer
        {
            get => currentRunTimer;
            private set
            {
                currentRunTimer = value;
                PlayerData.instance?.SaveRunTimer(value);
            }
        }
        public bool HasSucceedRun { get; set; }
        public bool HasSucceedPartialRun { get; set; }
        public bool CanExecuteActions { get; set; } = true;

        protected virtual void Start()
        {
            if (endOfRunData == null)
                MagicDebug.DebugLogError("GameRunManager has no data: runs will have no end-of-run challenges", this);
        }

        private void Update()
        {
            if (NeedToUpdateRunTimer())
            {
                CurrentRunTimer += Time.deltaTime;
                CheckTimeActions();
            }
        }

        /// <summary>
        /// Starts a fresh run with new end-of-run challenges from the data.
        /// </summary>
        public virtual void StartRun()
        {
            HasSucceedRun = false;
            HasSucceedPartialRun = false;
            isPaused = false;
            endOfRunChallenges.Clear();
            if (endOfRunData != null)
            {
                foreach (EndOfGameRunChallengeData challengeData in endOfRunData.endOfRunChallenges)
                {
                    if (challengeData != null)
                        endOfRunChallenges.Add(challengeData.CreateInstance(challengeData));
                }
            }

            CurrentState = EGameRunState.Running;
            OnRunStart?.Invoke();
        }

        /// <summary>
        /// Scores the end-of-run challenges and ends the run; does nothing when no run is going on.
        /// </summary>
        public virtual void StopRun()
        {
            if (CurrentState != EGameRunState.Running)
                return;

            foreach (EndOfGameRunChallenge challenge in endOfRunChallenges)
                challenge.OnRunEnd();

            isPaused = false;
            CurrentState = EGameRunState.Ended;
            OnRunEnd?.Invoke();
        }

        /// <summary>
        /// Back to the hub with no run: success flags, pause and challenges are cleared.
        /// </summary>
        public void ReinitToInactive()
        {
            HasSucceedRun = false;
            HasSucceedPartialRun = false;
            isPaused = false;
            endOfRunChallenges.Clear();
            CurrentState = EGameRunState.NotStarted;
        }

        public void OnPause(bool pause)
        {
            isPaused = pause;
        }

        public void InitRunTimer()
        {
            CurrentRunTimer = 0f;
        }

        public void IncreaseRunTime(float seconds)
        {
            CurrentRunTimer += seconds;
            CheckTimeActions();
        }

        /// <summary>
        /// Whether timed effects (statuses) should advance now.
        /// </summary>
        public virtual bool ShouldUpdateStatus()
        {
            return CurrentState == EGameRunState.Running && !isPaused;
        }

        protected virtual bool NeedToUpdateRunTimer()
        {
            return CurrentState == EGameRunState.Running && !isPaused;
        }

        public virtual string GetCurrentFormatedRunTimer()
        {
            return TimeSpan.FromSeconds(CurrentRunTimer).ToString(@"hh\:mm\:ss");
        }

        public virtual void FillDataToSave()
        {
            PlayerData.instance.SaveRunTimer(CurrentRunTimer);
        }

        public virtual void ApplyLoadedData()
        {
            CurrentRunTimer = PlayerData.instance.GetCurrentRunTime();
            CheckCurrentSavedChallenges();
        }

        /// <summary>
        /// The saved challenges, when there are some, replace those in memory.
        /// </summary>
        protected virtual void CheckCurrentSavedChallenges()
        {
            List<EndOfGameRunChallenge> savedChallenges = GetSavedChallenges();
            if (savedChallenges != null)
                savedChallenges.CopyToCustom(ref endOfRunChallenges);
        }

        /// <summary>
        /// Null when nothing is saved; the subclass reads them from its save.
        /// </summary>
        protected virtual List<EndOfGameRunChallenge> GetSavedChallenges()
        {
            return null;
        }

        /// <summary>
        /// Registering the same callback twice keeps one registration.
        /// </summary>
        public void RegisterOnGameRunState(Action<EGameRunState, EGameRunState> callback, bool register = true)
        {
            onGameRunState -= callback;
            if (register)
                onGameRunState += callback;
        }

        /// <summary>
        /// Registering the same callback twice on one event keeps one registration.
        /// </summary>
        public void RegisterOnGameRunEvent(string eventName, Action<GameRunEvent> callback, bool register = true)
        {
            if (string.IsNullOrEmpty(eventName) || callback == null)
                return;

            eventListeners.TryGetValue(eventName, out Action<GameRunEvent> listeners);
            listeners -= callback;
            if (register)
                listeners += callback;

            if (listeners == null)
                eventListeners.Remove(eventName);
            else
                eventListeners[eventName] = listeners;
        }

        public void RegisterOnGameRunEvents(IEnumerable<string> eventNames, Action<GameRunEvent> callback, bool register = true)
        {
            if (eventNames == null)
                return;
            foreach (string eventName in eventNames)
                RegisterOnGameRunEvent(eventName, callback, register);
        }

        public void RegisterOnGameRunEvents<T>(IEnumerable<T> eventsToListen, Action<GameRunEvent> callback, bool register = true) where T : GameRunEventToListen
        {
            if (eventsToListen == null)
                return;
            foreach (T eventToListen in eventsToListen)
            {
                if (eventToListen != null)
                    RegisterOnGameRunEvent(eventToListen.eventName, callback, register);
            }
        }

        public void SendGameRunEvent<T>(T evt) where T : GameRunEvent
        {
            if (evt == null)
                return;

            SingletonNoEdit<GameRunEventListenerMaster>.singleton?.OnGameRunEvent(evt);
            if (eventListeners.TryGetValue(evt.Name, out Action<GameRunEvent> listeners))
                listeners.Invoke(evt);
        }

        public TimeAction RegisterTimeAction(Action<float> callback, float time, TimeAction.EBehavior behavior)
        {
            TimeAction timeAction = new TimeAction(callback, behavior == TimeAction.EBehavior.FROM_REGISTRATION ? CurrentRunTimer + time : time);
            timeActions.Add(timeAction);
            return timeAction;
        }

        public void UnregisterTimeAction(TimeAction timeAction)
        {
            timeActions.Remove(timeAction);
        }

        private void CheckTimeActions()
        {
            reachedTimeActions.Clear();
            foreach (TimeAction timeAction in timeActions)
            {
                if (CurrentRunTimer >= timeAction.triggerTime)
                    reachedTimeActions.Add(timeAction);
            }
            foreach (TimeAction timeAction in reachedTimeActions)
            {
                timeActions.Remove(timeAction);
                timeAction.callback?.Invoke(CurrentRunTimer);
            }
        }
    }
}
