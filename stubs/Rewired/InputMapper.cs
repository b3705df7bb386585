// Stand-in for Rewired: listens for the next element pressed (fed through ReInput) and binds it to an action in a map, asking first when it is bound already.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public class InputMapper
    {
        public enum ConflictResponse
        {
            Cancel,
            Replace,
            Add,
        }

        public class Context
        {
            public int actionId;
            public Pole actionRange = Pole.Positive;
            public ControllerMap controllerMap;
            /// <summary>The binding the new element replaces; null adds one.</summary>
            public ActionElementMap actionElementMapToReplace;
        }

        public class InputMappedEventData
        {
            public ActionElementMap actionElementMap;
        }

        public class ConflictFoundEventData
        {
            /// <summary>The bindings of other actions on the pressed element.</summary>
            public IList<ActionElementMap> conflicts;
            public Action<ConflictResponse> responseCallback;
        }

        private static readonly List<InputMapper> listening = new List<InputMapper>();

        public static InputMapper Default { get; } = new InputMapper();

        private Context context;
        private int pendingElement;
        private bool awaitingResponse;

        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<ConflictFoundEventData> ConflictFoundEvent;
        public event Action StoppedEvent;

        public bool isRunning => context != null;

        public bool Start(Context mappingContext)
        {
            if (mappingContext?.controllerMap == null)
                return false;
            Stop();
            context = mappingContext;
            awaitingResponse = false;
            listening.Add(this);
            return true;
        }

        public void Stop()
        {
            if (context == null)
                return;
            context = null;
            awaitingResponse = false;
            listening.Remove(this);
            StoppedEvent?.Invoke();
        }

        public void RemoveAllEventListeners()
        {
            InputMappedEvent = null;
            ConflictFoundEvent = null;
            StoppedEvent = null;
        }

        internal static void StopAll()
        {
            foreach (InputMapper mapper in listening.ToArray())
            {
                mapper.Stop();
            }
            Default.RemoveAllEventListeners();
        }

        /// <summary>Hands a press to the first running mapper; true when one took it.</summary>
        internal static bool Offer(ControllerType controllerType, int elementIdentifierId)
        {
            // Unlike Rewired, whose InputMapper polls the controllers itself, this stub only sees
            // presses that ReInput.PressElement passes in through Offer.
            InputMapper mapper = listening.Find(m => m.context.controllerMap.controllerType == controllerType && !m.awaitingResponse);
            mapper?.OnElement(elementIdentifierId);
            return mapper != null;
        }

        private void OnElement(int elementIdentifierId)
        {
            var conflicts = new List<ActionElementMap>();
            foreach (ActionElementMap map in context.controllerMap.ElementMapsWithElement(elementIdentifierId))
            {
                if (map != context.actionElementMapToReplace)
                    conflicts.Add(map);
            }
            pendingElement = elementIdentifierId;
            if (conflicts.Count == 0 || ConflictFoundEvent == null)
            {
                Assign(ConflictResponse.Add, conflicts);
                return;
            }
            awaitingResponse = true;
            ConflictFoundEvent(new ConflictFoundEventData { conflicts = conflicts, responseCallback = response => Assign(response, conflicts) });
        }

        private void Assign(ConflictResponse response, List<ActionElementMap> conflicts)
        {
            if (context == null)
                return;
            awaitingResponse = false;
            if (response == ConflictResponse.Cancel)
            {
                Stop();
                return;
            }
            ControllerMap map = context.controllerMap;
            if (response == ConflictResponse.Replace)
            {
                foreach (ActionElementMap conflict in conflicts)
                    map.DeleteElementMap(conflict.id);
            }
            int replacedId = context.actionElementMapToReplace != null ? context.actionElementMapToReplace.id : -1;
            map.ReplaceOrCreateElementMap(new ElementAssignment(pendingElement, context.actionId, context.actionRange, replacedId));
            ActionElementMap mapped = null;
            foreach (ActionElementMap candidate in map.ElementMapsWithElement(pendingElement))
            {
                if (candidate.actionId == context.actionId)
                    mapped = candidate;
            }
            InputMappedEvent?.Invoke(new InputMappedEventData { actionElementMap = mapped });
            Stop();
        }
    }
}
