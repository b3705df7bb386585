// Stand-in for the game engine: a texture that cameras and videos draw into; the active one is kept.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        /// <summary>Frees the picture memory; nothing is held here.</summary>
        public void Release()
        {
        }
    }
}
