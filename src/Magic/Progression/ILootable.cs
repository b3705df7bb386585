namespace Magic.Progression
{
    /// <summary>
    /// Something that can give its loot on demand.
    /// </summary>
    public interface ILootable
    {
        void DoLoot();
    }
}
