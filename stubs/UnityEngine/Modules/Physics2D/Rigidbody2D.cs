// Stand-in for the game engine: a 2D body whose velocity is what it moved over the last fixed step.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        private Vector2 lastPosition;
        private bool measured;

        public Vector2 velocity { get; private set; }

        [ModuleInitializer]
        internal static void JoinPlayerLoop() => EngineLoop.AfterFixedUpdate += MeasureAll;

        private static void MeasureAll()
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                Vector2 position = body.transform.position;
                if (body.measured)
                {
                    body.velocity = (position - body.lastPosition) / Time.fixedDeltaTime;
                }
                body.lastPosition = position;
                body.measured = true;
            }
        }
    }
}
