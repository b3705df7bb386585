/*
 * Shows a UI module while a CollidingEnumerator reports colliding objects and hides it when the
 * count falls to zero. It acts only on the change, so DisplayUI and HideUI run once per entry and
 * exit, and the module starts hidden on enable.
 */
using Magic.UI;
using UnityEngine;

public class DisplayUIModuleOnCollide : MonoBehaviour
{
    public CollidingEnumerator enumerator;
    public LayerMask mask;
    public UIModule uiModule;

    public bool displayInstant;

    bool objectInZone = false;

    public void OnEnable()
    {
        uiModule.HideUI();
    }
    public void OnDisable()
    {
        
    }

    public void Update()
    {
        if (!enumerator)
        {
            return;
        }
        if (!objectInZone && enumerator.GetCollidingObjectCount() > 0)
        {
            objectInZone = true;
            uiModule.DisplayUI(displayInstant);
        }
        else if (objectInZone && enumerator.GetCollidingObjectCount() == 0)
        {
            objectInZone = false;
            uiModule.HideUI(displayInstant);
        }

    }
}
