using Magic.UI;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The dialog part of the game: the first scene's dialog box under the canvas, the dialogs that
    /// join the run's dialog list, and NPCs that talk when the player interacts with them.
    /// </summary>
    public static class WorldDialogs
    {
        /// <summary>The first scene's dialog box under the canvas, with the dialog manager UI that plays dialogs in it (next line on Validate).</summary>
        public static DialogManagerUI BuildDialogBox(Transform canvas)
        {
            GameObject boxObject = FirstScene.UI("DialogBox", canvas);
            boxObject.SetActive(false);
            DADialogTextUI box = boxObject.AddComponent<DADialogTextUI>();
            box.nextDialogActionIndex = DA_InputType.Validate;
            box.speakerNameText = FirstScene.UI("SpeakerName", box.transform).AddComponent<TextMeshProUGUI>();
            box.dialogText = FirstScene.UI("DialogText", box.transform).AddComponent<TextMeshProUGUI>();
            DialogManagerUI ui = boxObject.AddComponent<DialogManagerUI>();
            ui.dialogTextUI = box;
            boxObject.SetActive(true);
            return ui;
        }

        /// <summary>The dialogs join the run's dialog list; the first scene's dialog box plays them.</summary>
        public static DialogManagerUI EnsureDialogUI(params DialogData[] dialogs)
        {
            WorldElements.EnsureManagers();
            DialogManager.singleton.allDialogData.all.AddRange(dialogs);
            // The manager made its dialog instances from the list when it started; a save load remakes them.
            DialogManager.singleton.ApplySavedDialogQuests();
            return DialogManagerUI.singleton;
        }

        public static CharacterDialogData Speaker(string name)
        {
            CharacterDialogData speaker = ScriptableObject.CreateInstance<CharacterDialogData>();
            // Named as the game's speakers are, the character's name before a '_' (as MeetAllEmployeesAchievement reads it).
            speaker.name = name + "_Character";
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
            NPCDialogManagerBehaviour npc = TalkingNpc(name, position, NPCDialogManagerBehaviour.ActivationType.InputListener);
            npc.gameObject.SetActive(true);
            npc.SetDialog(dialog);
            return npc;
        }

        /// <summary>An interactable NPC, still inactive, that tells its dialogs in the dialog box.</summary>
        public static NPCDialogManagerBehaviour TalkingNpc(string name, Vector3 position, NPCDialogManagerBehaviour.ActivationType activation)
        {
            InputListener listener = WorldElements.Interactable(name, position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            NPCDialogManagerBehaviour npc = root.AddComponent<NPCDialogManagerBehaviour>();
            // Its own Awake takes the engine's message, so its controller is set as the prefab holds it.
            npc.controller = root.GetComponent<MagicCustomController>();
            npc.activationType = activation;
            npc.inputListener = listener;
            npc.nextDialogActionIndex = DA_InputType.Validate;
            npc.openDialogActions = new GameAction[0];
            npc.endDialogActions = new GameAction[0];
            npc.classicDialogBehavior = root.AddComponent<ClassicDialogBehavior>();
            npc.classicDialogBehavior.dialogManager = npc;
            return npc;
        }
    }
}
