// Stand-in for the game engine: a legacy UI text; its string is kept.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
