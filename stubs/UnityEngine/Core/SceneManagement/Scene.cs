// Stand-in for the game engine: a handle to a loaded (or once loaded) scene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public string name => SceneManager.Record(handle)?.name;

        public bool isLoaded => SceneManager.Record(handle)?.loaded == true;

        /// <summary>
        /// An unloaded scene gives here whatever roots still carry its handle, while Unity throws
        /// an ArgumentException for a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in EngineLoop.GameObjects)
            {
                if (!go.isDestroyed && go.transform.parent == null && go.sceneHandle == handle)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public override int GetHashCode()
        {
            return handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene scene && scene.handle == handle;
        }
    }
}
