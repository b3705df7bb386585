using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// The root of a character or game object: it holds the flags that choose its behaviours' data,
/// hands its behaviours out by type and is listed in allControllers while enabled.
/// </summary>
public class MagicCustomController : MagicBehavior, IOnAwake, IOnStart, IOnEnable, IOnDisable
{
    /// <summary>
    /// The enabled controllers. GetNext walks it while it changes: a changed list is walked on from
    /// the last controller given.
    /// </summary>
    public class ControllerList
    {
        private readonly List<MagicCustomController> items = new List<MagicCustomController>();
        private int version = 1;

        public int Count => items.Count;

        public void Add(MagicCustomController controller)
        {
            if (!items.Contains(controller))
            {
                items.Add(controller);
                version++;
            }
        }

        public void Remove(MagicCustomController controller)
        {
            if (items.Remove(controller))
            {
                version++;
            }
        }

        public List<MagicCustomController> ToList()
        {
            return new List<MagicCustomController>(items);
        }

        public bool GetNext(ref int position, ref int listVersion, ref MagicCustomController controller)
        {
            if (listVersion != 0 && listVersion != version && controller != null)
            {
                int index = items.IndexOf(controller);
                if (index >= 0)
                {
                    position = index + 1;
                }
            }
            listVersion = version;
            while (position >= 0 && position < items.Count)
            {
                controller = items[position++];
                if (controller != null)
                {
                    return true;
                }
            }
            controller = null;
            return false;
        }
    }

    public static ControllerList allControllers = new ControllerList();

    public string controllerType;
    public List<string> controllerTags = new List<string>();
    public List<Flag> flags = new List<Flag>();
    public GameObject allCollidersHandler;

    private readonly Dictionary<System.Type, object> behaviours = new Dictionary<System.Type, object>();
    private PooledObject pooledObject;

    public List<Flag> CurrentActiveFlags { get; } = new List<Flag>();

    /// <summary>The controller of the spawner that made this one; null when it was not spawned.</summary>
    public MagicCustomController Spawner { get; set; }

    public Transform Transform => transform;

    public PooledObject pooled
    {
        get
        {
            if (pooledObject == null)
            {
                // Its own pooled instance first: several may share one root (a stand holding its offers).
                pooledObject = GetComponentInParent<PooledObject>(true);
                if (pooledObject == null)
                {
                    pooledObject = transform.root.GetComponentInChildren<PooledObject>(true);
                }
            }
            return pooledObject;
        }
    }

    public void OnAwake()
    {
        CurrentActiveFlags.AddRange(flags);
    }

    public void OnStart()
    {
        RefreshFlagables();
    }

    public void OnEnableBehavior()
    {
        allControllers.Add(this);
    }

    public void OnDisableBehavior()
    {
        allControllers.Remove(this);
    }

    /// <summary>The behaviour of type T in the controller's object or children, found once and kept.</summary>
    public bool TryGetSpecificBehavior<T>(out T behaviour)
    {
        if (behaviours.TryGetValue(typeof(T), out object found) && found is Object unityObject && unityObject != null)
        {
            behaviour = (T)found;
            return true;
        }
        behaviour = GetComponentInChildren<T>(true);
        if (behaviour is Object foundObject && foundObject != null)
        {
            behaviours[typeof(T)] = behaviour;
            return true;
        }
        behaviour = default(T);
        return false;
    }

    public T GetSpecificBehaviorOrNull<T>()
    {
        TryGetSpecificBehavior(out T behaviour);
        return behaviour;
    }

    public bool ContainsFlag(Flag flag)
    {
        return CurrentActiveFlags.Contains(flag);
    }

    public void AddFlag(Flag flag)
    {
        if (flag != null && !CurrentActiveFlags.Contains(flag))
        {
            CurrentActiveFlags.Add(flag);
            RefreshFlagables();
        }
    }

    public void AddFlags(IEnumerable<Flag> newFlags)
    {
        bool changed = false;
        foreach (Flag flag in newFlags)
        {
            if (flag != null && !CurrentActiveFlags.Contains(flag))
            {
                CurrentActiveFlags.Add(flag);
                changed = true;
            }
        }
        if (changed)
        {
            RefreshFlagables();
        }
    }

    public void RemoveFlag(Flag flag)
    {
        if (CurrentActiveFlags.Remove(flag))
        {
            RefreshFlagables();
        }
    }

    /// <summary>Hands the active flags to every behaviour of the controller that chooses its data by flags.</summary>
    private void RefreshFlagables()
    {
        IFlagable[] flagables = GetComponentsInChildren<IFlagable>(true);
        for (int i = 0; i < flagables.Length; i++)
        {
            flagables[i].SetThisFlags(CurrentActiveFlags);
        }
    }

    /// <summary>Sends every pooled controller but the players back to its pool, before a scene unloads.</summary>
    public static void ReleaseAllControllersExceptPlayers()
    {
        foreach (MagicCustomController controller in allControllers.ToList())
        {
            if (controller != null && controller.pooled != null && !controller.TryGetSpecificBehavior(out UserControllableSimple _))
            {
                PoolManager.Release(controller.pooled, true);
            }
        }
    }
}
