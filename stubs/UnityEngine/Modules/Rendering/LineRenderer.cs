// Stand-in for the game engine: a line renderer keeping its two points.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private readonly Vector3[] points = new Vector3[2];

        public bool useWorldSpace { get; set; } = true;

        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }
}
