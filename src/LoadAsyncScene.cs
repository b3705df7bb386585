/*
 * Loads the referenced scene by name on top of the open scenes, without waiting for it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadAsyncScene : MonoBehaviour
{
    public Object scene;

    public void LoadScene() 
    {
        SceneManager.LoadSceneAsync(scene.name, LoadSceneMode.Additive);
    }
}
