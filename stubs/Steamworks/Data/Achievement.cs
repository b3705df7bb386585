// Stand-in for Facepunch.Steamworks: one achievement of the app, by id; its state is SteamUserStats'.
namespace Steamworks.Data
{
    public struct Achievement
    {
        private readonly string value;

        public Achievement(string name)
        {
            value = name;
        }

        public string Identifier => value;

        public bool State => value != null && SteamUserStats.GetAchievementState(value);

        /// <summary>Unlocks the achievement; false for an id the app does not have.</summary>
        public bool Trigger(bool apply = true)
        {
            bool ok = value != null && SteamUserStats.SetAchievementState(value, true);
            return ok && (!apply || SteamUserStats.StoreStats());
        }
    }
}
