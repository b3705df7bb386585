/*
 * Opens the configured urlLink through Application.OpenURL whenever Open is invoked.
 */
using UnityEngine;

public class OpenURLBehaviour : MonoBehaviour
{
    public string urlLink;

    public void Open()
    {
        Application.OpenURL(urlLink);
    }
}
