/*
 * Shows the loading screen on start when its singleton exists.
 */
using Magic.UI;
using UnityEngine;

public class OnGameLaunchBehaviour : MonoBehaviour
{
    private void Start()
    {
        if (LoadingScreen.singleton)
        {
            LoadingScreen.singleton.Show(0);
        }
    }
}
