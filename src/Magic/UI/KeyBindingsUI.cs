using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Magic.UI
{
    /// <summary>
    /// The key-binding screen: one row per action of the infos data, showing the keyboard's or
    /// the joypad's bindings of the player; a clicked row waits for the next key pressed and binds
    /// it. A key bound to another action asks first (DisplayChooseKeyDialog(true)): validation
    /// moves the key, cancel keeps the bindings as they were.
    /// </summary>
    public class KeyBindingsUI : MonoBehaviour
    {
        [Serializable]
        public class ControllerTypeButton
        {
            public Button button;
            public ControllerType controllerType;
        }

        private const int ValidateActionId = RewiredActions.UIValidate;
        private const int CancelActionId = RewiredActions.UICancel;

        public KeyBindingsInfosData infosData;
        public KeyBindingElement elementPrefab;
        public Transform elementsParent;
        public ControllerTypeButton keyboardButton = new ControllerTypeButton { controllerType = ControllerType.Keyboard };
        public ControllerTypeButton joypadButton = new ControllerTypeButton { controllerType = ControllerType.Joystick };
        /// <summary>The window shown while the screen waits for a key.</summary>
        public UIModule chooseKeyDialog;
        /// <summary>Shown in that window when the key pressed is bound already.</summary>
        public GameObject conflictVisual;
        public int playerId;
        public int categoryId;

        protected List<KeyBindingElement> keyBindingList = new List<KeyBindingElement>();

        private readonly InputMapper mapper = new InputMapper();
        private InputMapper.ConflictFoundEventData pendingConflict;
        private KeyBindingElement listeningElement;

        public ControllerType CurrentControllerType { get; private set; } = ControllerType.Keyboard;

        public ControllerMap CurrentMap => ReInput.players.GetPlayer(playerId).controllers.maps.GetFirstMapInCategory(CurrentControllerType, 0, categoryId);

        protected virtual void Awake()
        {
            mapper.InputMappedEvent += data => RefreshElements();
            mapper.ConflictFoundEvent += OnConflictFound;
            mapper.StoppedEvent += OnMappingStopped;
            InitKeyBindingsElements();
            InitButtonElements();
            ShowControllerType(ControllerType.Keyboard);
        }

        protected virtual void OnDisable()
        {
            mapper.Stop();
        }

        protected virtual void Update()
        {
            if (pendingConflict == null)
                return;
            Player player = ReInput.players.GetPlayer(playerId);
            if (player.GetButtonDown(ValidateActionId))
                OnValidation();
            else if (player.GetButtonDown(CancelActionId))
                OnCancel();
        }

        /// <summary>Shows the bindings of that kind of controller.</summary>
        public void ShowControllerType(ControllerType controllerType)
        {
            mapper.Stop();
            CurrentControllerType = controllerType;
            RefreshElements();
        }

        public void RefreshElements()
        {
            ControllerMap map = CurrentMap;
            foreach (KeyBindingElement element in keyBindingList)
                element.Refresh(map);
        }

        /// <summary>Waits for the next key (or joypad button) and binds it to the row's action.</summary>
        public void StartListening(KeyBindingElement element)
        {
            if (CurrentMap == null || mapper.isRunning)
                return;
            listeningElement = element;
            mapper.Start(new InputMapper.Context
            {
                actionId = element.Info.ActionID,
                actionRange = element.Info.axisContribution,
                controllerMap = CurrentMap,
                actionElementMapToReplace = element.Binding
            });
            DisplayChooseKeyDialog();
        }

        public virtual void DisplayChooseKeyDialog(bool conflict = false)
        {
            if (chooseKeyDialog)
                chooseKeyDialog.DisplayUI();
            if (conflictVisual)
                conflictVisual.SetActive(conflict);
        }

        /// <summary>Answers a conflict: the key moves to the row's action.</summary>
        public virtual void OnValidation()
        {
            Answer(InputMapper.ConflictResponse.Replace);
        }

        /// <summary>Answers a conflict, or stops waiting: the bindings stay as they were.</summary>
        public virtual void OnCancel()
        {
            if (pendingConflict != null)
                Answer(InputMapper.ConflictResponse.Cancel);
            else
                mapper.Stop();
        }

        /// <summary>Hides the window one frame later, so the key that closed it is not read by the screen behind.</summary>
        public virtual IEnumerator HideChooseKeyDialog()
        {
            yield return null;
            if (chooseKeyDialog)
                chooseKeyDialog.HideUI();
            if (conflictVisual)
                conflictVisual.SetActive(false);
        }

        /// <summary>One row per action of the infos data, under elementsParent.</summary>
        protected virtual void InitKeyBindingsElements()
        {
            foreach (KeyBindingElement element in keyBindingList)
            {
                if (element)
                    Destroy(element.gameObject);
            }
            keyBindingList.Clear();
            if (infosData == null || elementPrefab == null)
                return;
            foreach (KeyBindingsInfosData.KeyBindingElementInfo info in infosData.elements)
            {
                KeyBindingElement element = Instantiate(elementPrefab, elementsParent ? elementsParent : transform);
                element.Init(info);
                keyBindingList.Add(element);
            }
        }

        /// <summary>Clicking a row listens for its key; the two tab buttons switch keyboard and joypad.</summary>
        protected virtual void InitButtonElements()
        {
            foreach (KeyBindingElement element in keyBindingList)
            {
                KeyBindingElement row = element;
                if (row.selectable is Button button)
                    button.onClick.AddListener(() => StartListening(row));
            }
            foreach (ControllerTypeButton tab in new[] { keyboardButton, joypadButton })
            {
                ControllerType type = tab.controllerType;
                if (tab.button)
                    tab.button.onClick.AddListener(() => ShowControllerType(type));
            }
        }

        private void Answer(InputMapper.ConflictResponse response)
        {
            InputMapper.ConflictFoundEventData conflict = pendingConflict;
            pendingConflict = null;
            conflict?.responseCallback(response);
        }

        private void OnConflictFound(InputMapper.ConflictFoundEventData data)
        {
            pendingConflict = data;
            DisplayChooseKeyDialog(true);
        }

        private void OnMappingStopped()
        {
            pendingConflict = null;
            RefreshElements();
            if (isActiveAndEnabled)
                StartCoroutine(HideChooseKeyDialog());
            if (listeningElement && listeningElement.selectable && UnityEngine.EventSystems.EventSystem.current)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(listeningElement.selectable.gameObject);
            listeningElement = null;
        }
    }
}
