/// <summary>
/// The names under which the dialog progress of the player is saved; the dialogs of this game
/// keep their progress in PersistentGameData, so these hold nothing yet.
/// </summary>
public class GlobalPlayerData
{
    public class SaveData
    {
        public class DialogManagerData
        {
            [System.Serializable]
            public class DialogProgressData
            {
            }
        }
    }
}
