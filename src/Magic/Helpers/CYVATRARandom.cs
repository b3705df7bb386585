namespace Magic.Helpers
{
    /// <summary>
    /// The seeded random of the run generation; it draws as MDSRandom does.
    /// </summary>
    public class CYVATRARandom : MDSRandom
    {
        public CYVATRARandom(bool seeded = false, int seed = 0) : base(seeded, seed)
        {
        }
    }
}
