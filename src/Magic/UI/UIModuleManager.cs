using System.Collections.Generic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

namespace Magic.UI
{
    /// <summary>
    /// Finds the UI modules by their name. A module registers itself when it wakes; the modules
    /// under the manager are known from its own Awake on, woken or not.
    /// </summary>
    public class UIModuleManager : SingletonNoEdit<UIModuleManager>
    {
        /// <summary>Instantiates a module's asset under the manager; yield on it until the module is there.</summary>
        public class InstantiateUIModuleHandle : CustomYieldInstruction
        {
            public UIModule InstantiatedModule { get; private set; }

            public override bool keepWaiting => InstantiatedModule == null;

            public InstantiateUIModuleHandle(MagicAsset asset, Transform parent, bool display)
            {
                if (parent == null && singleton != null)
                    parent = singleton.transform;
                GameObject instance = PoolManager.Instantiate(asset, parent).Item1;
                InstantiatedModule = instance.GetComponentInChildren<UIModule>(true);
                if (InstantiatedModule == null)
                {
                    MagicDebug.DebugLogError("UIModuleManager : the instantiated asset holds no UIModule.");
                    return;
                }
                Register(InstantiatedModule);
                if (display)
                    InstantiatedModule.DisplayUI();
            }
        }

        private static readonly Dictionary<string, UIModule> modules = new Dictionary<string, UIModule>();

        public override void Awake()
        {
            base.Awake();
            foreach (UIModule module in GetComponentsInChildren<UIModule>(true))
                Register(module);
        }

        public static void Register(UIModule module)
        {
            modules[module.ModuleName] = module;
        }

        public static void Unregister(UIModule module)
        {
            if (modules.TryGetValue(module.ModuleName, out UIModule known) && known == module)
                modules.Remove(module.ModuleName);
        }

        /// <summary>The module of that name, or null; a destroyed module is forgotten.</summary>
        public UIModule GetModule(string name)
        {
            if (modules.TryGetValue(name, out UIModule module))
            {
                if (module != null)
                    return module;
                modules.Remove(name);
            }
            UIModule named = Find(GetComponentsInChildren<UIModule>(true), name) ?? Find(FindObjectsOfType<UIModule>(), name);
            if (named != null)
                Register(named);
            return named;
        }

        private static UIModule Find(UIModule[] candidates, string name)
        {
            foreach (UIModule candidate in candidates)
            {
                if (candidate.ModuleName == name)
                    return candidate;
            }
            return null;
        }
    }
}
