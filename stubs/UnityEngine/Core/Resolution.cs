// Stand-in for the game engine: a display mode.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }
}
