// Stand-in for Facepunch.Steamworks: a Steam account id.
namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value;

        public static implicit operator ulong(SteamId id)
        {
            return id.Value;
        }

        public static implicit operator SteamId(ulong value)
        {
            return new SteamId { Value = value };
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
