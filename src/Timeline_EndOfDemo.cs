/*
 * A timeline hook that activates the end-of-demo UI object.
 */
using UnityEngine;

public class Timeline_EndOfDemo : MonoBehaviour
{
    public GameObject endOfDemoUI;

    public void ShowEndOfDemoUI()
    {
        endOfDemoUI.SetActive(true);
    }
}
