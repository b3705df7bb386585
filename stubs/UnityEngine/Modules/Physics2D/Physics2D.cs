// Stand-in for the game engine: 2D queries over the enabled colliders' boxes (the Ignore Raycast layer left out), and trigger messages sent from their overlaps (as the layer collision matrix allows).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string), MethodInfo> handlers = new Dictionary<(Type, string), MethodInfo>();

        public const int IgnoreRaycastLayer = 2;
        /// <summary>The layers a query without a mask looks at: all but the Ignore Raycast layer.</summary>
        public const int DefaultRaycastLayers = ~(1 << IgnoreRaycastLayer);

        private static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        public static bool queriesHitTriggers { get; set; } = true;

        /// <summary>The layer collision matrix of the project's physics settings: the two layers' colliders do not touch.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredLayers.Add((Mathf.Min(layer1, layer2), Mathf.Max(layer1, layer2)));
            }
            else
            {
                ignoredLayers.Remove((Mathf.Min(layer1, layer2), Mathf.Max(layer1, layer2)));
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignoredLayers.Contains((Mathf.Min(layer1, layer2), Mathf.Max(layer1, layer2)));
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add((collider1, collider2));
            }
            else
            {
                ignored.Remove((collider1, collider2));
                ignored.Remove((collider2, collider1));
            }
        }

        private static bool Ignored(Collider2D collider1, Collider2D collider2)
        {
            return ignored.Contains((collider1, collider2)) || ignored.Contains((collider2, collider1))
                || GetIgnoreLayerCollision(collider1.gameObject.layer, collider2.gameObject.layer);
        }

        public static Collider2D[] OverlapPointAll(Vector2 point) => Query(new Bounds(point, Vector3.zero));

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle) => Query(new Bounds(point, size));

        [ModuleInitializer]
        internal static void JoinPlayerLoop() => EngineLoop.AfterFixedUpdate += SimulateTriggers;

        /// <summary>Sends OnTriggerEnter2D, OnTriggerStay2D and OnTriggerExit2D for the pairs of enabled colliders,
        /// one of them a trigger, whose boxes overlap now or did at the last call; runs after each fixed step's FixedUpdate.</summary>
        public static void SimulateTriggers()
        {
            Collider2D[] colliders = Colliders(true);
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && !Ignored(a, b) && Overlaps(a.bounds, b.bounds))
                    {
                        (Collider2D, Collider2D) pair = touching.Contains((b, a)) ? (b, a) : (a, b);
                        now.Add(pair);
                        string message = touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        Send(pair.Item1, message, pair.Item2);
                        Send(pair.Item2, message, pair.Item1);
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> before = touching;
            touching = now;
            foreach ((Collider2D a, Collider2D b) in before)
            {
                if (!now.Contains((a, b)))
                {
                    Send(a, "OnTriggerExit2D", b);
                    Send(b, "OnTriggerExit2D", a);
                }
            }
        }

        private static bool Overlaps(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        /// <summary>The colliders in the area, but those on a layer out of the default raycast layers (Ignore Raycast).</summary>
        private static Collider2D[] Query(Bounds area)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D collider in Colliders(queriesHitTriggers))
            {
                if (Overlaps(area, collider.bounds) && (DefaultRaycastLayers & (1 << collider.gameObject.layer)) != 0)
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }

        /// <summary>The enabled colliders of active objects.</summary>
        private static Collider2D[] Colliders(bool triggers)
        {
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.enabled && (triggers || !collider.isTrigger))
                {
                    colliders.Add(collider);
                }
            }
            return colliders.ToArray();
        }

        /// <summary>Calls the named handler, private ones included, on every script of the collider's object, as the engine does.</summary>
        private static void Send(Collider2D target, string message, Collider2D other)
        {
            if (target == null || target.gameObject == null)
            {
                return;
            }
            foreach (MonoBehaviour script in target.gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo handler = Handler(script.GetType(), message);
                if (handler == null)
                {
                    continue;
                }
                try
                {
                    handler.Invoke(script, new object[] { other });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        private static MethodInfo Handler(Type type, string message)
        {
            if (!handlers.TryGetValue((type, message), out MethodInfo handler))
            {
                for (Type t = type; t != null && handler == null; t = t.BaseType)
                {
                    handler = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collider2D) }, null);
                }
                handlers[(type, message)] = handler;
            }
            return handler;
        }
    }
}
