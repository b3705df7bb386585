using System;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.SceneManagement;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes by their key and unloads every scene loaded, its own and those loaded next to
/// them (the tool scene, which objects made after the title's unload go to).
/// </summary>
public static class LoadScheduler
{
    private static readonly List<string> loadedScenes = new List<string>();

    /// <summary>Forgets the scenes loaded so far, as a new start of the engine does.</summary>
    public static void Reset()
    {
        loadedScenes.Clear();
    }

    public static void LoadScene(SceneReference scene, Action<List<Scene>> callback, LoadSceneMode mode, Action onLoadStart, Action<float> onProgress)
    {
        LoadScene(scene?.SceneGuid, callback, mode, onLoadStart, onProgress);
    }

    /// <summary>
    /// Loads the scene; once it is there, the prepool listeners are told, onProgress gets 1 and
    /// callback gets the loaded scene.
    /// </summary>
    public static void LoadScene(string sceneKey, Action<List<Scene>> callback, LoadSceneMode mode, Action onLoadStart, Action<float> onProgress)
    {
        if (string.IsNullOrEmpty(sceneKey))
        {
            Magic.Helpers.MagicDebug.DebugLogError("LoadScheduler: no scene to load.");
            return;
        }
        onLoadStart?.Invoke();
        if (mode == LoadSceneMode.Single)
            loadedScenes.Clear();
        UnityEngine.AsyncOperation operation = SceneManager.LoadSceneAsync(sceneKey, mode);
        operation.completed += _ =>
        {
            if (!loadedScenes.Contains(sceneKey))
                loadedScenes.Add(sceneKey);
            LoadSchedulerNotifier.NotifyPrepoolEnd();
            onProgress?.Invoke(1f);
            callback?.Invoke(new List<Scene> { SceneManager.GetSceneByName(sceneKey) });
        };
    }

    /// <summary>
    /// Unloads every scene it loaded, empties the pools and forgets the loaded assets, between
    /// OnUnloadStart and OnUnloadEnd; then runs the callback.
    /// </summary>
    public static void UnloadAll(Action callback)
    {
        LoadSchedulerNotifier.NotifyUnloadStart();
        List<string> toUnload = new List<string>(loadedScenes);
        for (int i = 0; i < SceneManager.sceneCount; i++)
            if (!toUnload.Contains(SceneManager.GetSceneAt(i).name))
                toUnload.Add(SceneManager.GetSceneAt(i).name);
        loadedScenes.Clear();
        int left = toUnload.Count;
        Action ended = () =>
        {
            PoolManager.Clear();
            ResourceLoader.UnloadAll();
            LoadSchedulerNotifier.NotifyUnloadEnd();
            callback?.Invoke();
        };
        if (left == 0)
        {
            ended();
            return;
        }
        foreach (string sceneKey in toUnload)
        {
            // A scene may have unloaded itself since (the splash scene does once a room loads).
            UnityEngine.AsyncOperation operation = SceneManager.GetSceneByName(sceneKey).isLoaded ? SceneManager.UnloadSceneAsync(sceneKey) : null;
            if (operation == null)
            {
                if (--left == 0)
                    ended();
                continue;
            }
            operation.completed += _ =>
            {
                if (--left == 0)
                    ended();
            };
        }
    }
}
