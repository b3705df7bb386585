using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: sets the data folder, gives the stand-ins what the platform would,
    /// builds the first scene and steps the player loop, turning typed lines into input.
    /// </summary>
    public static class GameHost
    {
        public const string FirstSceneName = "Splash";

        /// <summary>Starts the game with its data under <paramref name="dataPath"/>, or under the user's home when null.</summary>
        public static void Boot(string dataPath)
        {
            EngineLoop.Reset();
            FreshStart.Statics();
            Application.persistentDataPath = dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
            Directory.CreateDirectory(Application.persistentDataPath);
            ReInput.RegisterActions(typeof(RewiredActions));
            InputSetup.Register();
            RunAchievements.Register();
            SteamUserStats.RegisterAchievements(AchievementIds());
            SceneManager.RegisterScene(FirstSceneName, FirstScene.Build);
            Scenes.RegisterAll();
            SceneManager.LoadScene(FirstSceneName);
            Frame();
            ScreenPrinter.Reset();
            ScreenPrinter.Print();
        }

        /// <summary>The store ids of the game's achievements, as its achievement list holds them.</summary>
        private static IEnumerable<string> AchievementIds()
        {
            return AchievementList.Instance.achievements.Where(a => a != null && a.idPerPlatform != null).Select(a => a.idPerPlatform.steamID);
        }

        /// <summary>One frame of the player loop, then the input of that frame is spent.</summary>
        public static void Frame()
        {
            EngineLoop.Step();
            ReInput.EndFrame(Time.unscaledDeltaTime);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// One typed line: an action name of RewiredActions is pressed for a frame and released the
        /// next ("Jump 30" holds it 30 frames, "-Horizontal" pushes the axis the other way,
        /// "-Vertical+Crouch 10" holds both together; "OpenShortcut 30 Validate" presses Validate
        /// on the last of the 30 frames OpenShortcut is held); "wait N" runs N frames; "quit" quits as the window's close button would; "cheat ..."
        /// runs a command of the cheat console; "type ..." types the text on the keyboard.
        /// Then what changed on the screen is printed.
        /// </summary>
        public static void Input(string line)
        {
            Run(line);
            ScreenPrinter.Print();
        }

        private static void Run(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                Frame();
                return;
            }
            switch (words[0])
            {
                case "wait":
                    Frames(words.Length > 1 && int.TryParse(words[1], out int count) ? count : 1);
                    return;
                case "quit":
                    Application.Quit();
                    Frame();
                    return;
                case "cheat":
                    int printed = CUDLR.Console.Output.Count;
                    CUDLR.Console.Run(line.Trim().Substring(words[0].Length).Trim());
                    foreach (string output in CUDLR.Console.Output.Skip(printed))
                    {
                        Console.WriteLine(output);
                    }
                    Frame();
                    return;
                case "type":
                    TypeText(line.Trim().Substring(words[0].Length).Trim());
                    return;
            }
            string[] actions = words[0].Split('+');
            string[] pressed = words.Length > 2 ? words[2].Split('+') : new string[0];
            string unknown = actions.Concat(pressed).FirstOrDefault(a => ReInput.mapping.GetAction(a.TrimStart('-')) == null);
            if (unknown != null)
            {
                Console.WriteLine("unknown input: " + unknown);
                return;
            }
            Press(words.Length > 1 && int.TryParse(words[1], out int frames) ? frames : 1, actions, pressed);
        }

        /// <summary>
        /// The keyboard types the text: into the selected text field, or else each letter's key is
        /// pressed (a key-binding row waiting for a key takes it).
        /// </summary>
        private static void TypeText(string text)
        {
            GameObject selected = UnityEngine.EventSystems.EventSystem.current ? UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject : null;
            UnityEngine.UI.InputField field = selected ? selected.GetComponent<UnityEngine.UI.InputField>() : null;
            if (field != null)
            {
                field.text += text;
                Frame();
                return;
            }
            foreach (char letter in text)
            {
                if (letter < 128 && char.IsLetter(letter))
                {
                    KeyCode key = (KeyCode)char.ToLowerInvariant(letter);
                    ReInput.PressKey(key);
                    Frame();
                    ReInput.ReleaseKey(key);
                    Frame();
                }
            }
        }

        /// <summary>
        /// Holds actions together ("-Vertical", "Crouch", ...) for some frames, the last of them with
        /// the pressed actions down too, and releases them all the next.
        /// </summary>
        private static void Press(int frames, string[] actions, string[] pressed)
        {
            foreach (string action in actions)
            {
                Hold(action, true);
            }
            Frames(Math.Max(frames, 1) - (pressed.Length > 0 ? 1 : 0));
            foreach (string action in pressed)
            {
                Hold(action, true);
            }
            Frames(pressed.Length > 0 ? 1 : 0);
            foreach (string action in actions.Concat(pressed))
            {
                Hold(action, false);
            }
            Frame();
        }

        /// <summary>An action goes down only while an enabled map of player 0 holds it, as a key of that map would.</summary>
        private static void Hold(string action, bool down)
        {
            InputAction input = ReInput.mapping.GetAction(action.TrimStart('-'));
            down &= Mapped(input.id);
            if (input.type == InputActionType.Axis)
            {
                ReInput.SetAxis(input.id, down ? (action.StartsWith("-") ? -1f : 1f) : 0f);
            }
            else if (down)
            {
                ReInput.Press(input.id);
            }
            else
            {
                ReInput.Release(input.id);
            }
        }

        private static bool Mapped(int actionId)
        {
            Player.ControllerHelper.MapHelper maps = ReInput.players.GetPlayer(0).controllers.maps;
            return maps.GetAllMaps(ControllerType.Keyboard).Concat(maps.GetAllMaps(ControllerType.Joystick)).Any(map => map.enabled && map.ElementMapsWithAction(actionId).Any());
        }
    }
}
