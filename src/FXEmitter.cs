using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effects a character carries, shown or hidden together.
/// </summary>
public class FXEmitter : MagicBehavior
{
    public List<GameObject> fxObjects = new List<GameObject>();

    public void DisplayFX(bool display)
    {
        foreach (GameObject fx in fxObjects)
        {
            if (fx)
                fx.SetActive(display);
        }
    }
}
