/// <summary>
/// The game's seeded random; it draws as the framework's CYVATRARandom does.
/// </summary>
public class MDSRandom : Magic.Helpers.CYVATRARandom
{
    public MDSRandom(bool seeded = false, int seed = 0) : base(seeded, seed)
    {
    }
}
