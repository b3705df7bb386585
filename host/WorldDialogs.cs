using Magic.UI;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The dialog part of a level scene: the dialog manager with the run's dialog list, the dialog
    /// box under the canvas (its next line on the Validate input), and NPCs that talk when the player interacts with them.
    /// </summary>
    public static class WorldDialogs
    {
        /// <summary>The dialog manager and the dialog box, when the scene has none yet; the dialogs join the run's list.</summary>
        public static DialogManagerUI EnsureDialogUI(params DialogData[] dialogs)
        {
            WorldElements.EnsureManagers();
            if (DialogManager.singleton == null)
            {
                DialogManager manager = new GameObject("DialogManager").AddComponent<DialogManager>();
                manager.allDialogData = ScriptableObject.CreateInstance<DialogDataList>();
            }
            DialogManager.singleton.allDialogData.all.AddRange(dialogs);
            DialogManagerUI ui = DialogManagerUI.singleton;
            if (ui == null || ui.dialogTextUI == null)
            {
                if (InputHandlerHelper.instance == null)
                {
                    new GameObject("InputHelper").AddComponent<DAInputHelper>();
                }
                Canvas canvas = Object.FindObjectOfType<Canvas>();
                GameObject boxObject = FirstScene.UI("DialogBox", canvas != null ? canvas.transform : null);
                boxObject.SetActive(false);
                DADialogTextUI box = boxObject.AddComponent<DADialogTextUI>();
                box.nextDialogActionIndex = DA_InputType.Validate;
                box.speakerNameText = FirstScene.UI("SpeakerName", box.transform).AddComponent<TextMeshProUGUI>();
                box.dialogText = FirstScene.UI("DialogText", box.transform).AddComponent<TextMeshProUGUI>();
                if (ui == null)
                {
                    ui = boxObject.AddComponent<DialogManagerUI>();
                }
                ui.dialogTextUI = box;
                boxObject.SetActive(true);
            }
            return ui;
        }

        public static CharacterDialogData Speaker(string name)
        {
            CharacterDialogData speaker = ScriptableObject.CreateInstance<CharacterDialogData>();
            speaker.name = name;
            speaker.characterName = name;
            return speaker;
        }

        /// <summary>A dialog of the given lines (localization terms), all said by speaker.</summary>
        public static T Dialog<T>(string name, CharacterDialogData speaker, params string[] lines) where T : DialogData
        {
            T dialog = ScriptableObject.CreateInstance<T>();
            dialog.name = name;
            foreach (string line in lines)
            {
                dialog.dialogLinesData.dialogLines.Add(new DialogLine { speaker = new DialogLine.Speaker { speakerData = speaker }, line = line });
            }
            return dialog;
        }

        /// <summary>An NPC at the position that tells dialog in the dialog box when the player interacts with it.</summary>
        public static NPCDialogManagerBehaviour Npc(string name, Vector3 position, DialogData dialog)
        {
            InputListener listener = WorldElements.Interactable(name, position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            NPCDialogManagerBehaviour npc = root.AddComponent<NPCDialogManagerBehaviour>();
            npc.activationType = NPCDialogManagerBehaviour.ActivationType.InputListener;
            npc.inputListener = listener;
            npc.nextDialogActionIndex = DA_InputType.Validate;
            npc.openDialogActions = new GameAction[0];
            npc.endDialogActions = new GameAction[0];
            npc.classicDialogBehavior = root.AddComponent<ClassicDialogBehavior>();
            npc.classicDialogBehavior.dialogManager = npc;
            root.SetActive(true);
            npc.SetDialog(dialog);
            return npc;
        }
    }
}
