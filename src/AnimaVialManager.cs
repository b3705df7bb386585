/*
 * Hides every object in ObjectToHideOnDeath whenever the linked ClassicHealthManager raises
 * OnReceiveDamage. If no manager is assigned, it is found under the controller's root.
 */
using Magic.Helpers;
using UnityEngine;

public class AnimaVialManager : MagicBehavior
{
    public ClassicHealthManager healthManager;
    public GameObject[] ObjectToHideOnDeath;

    protected override void LinkAllDependencies()
    {
        if (healthManager == null)
        {
            healthManager = controller.transform.root.GetComponentInChildren<ClassicHealthManager>();
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// If healthManager is still null when the object is enabled, no subscription is made until the
    /// next enable.
    /// </summary>
    private void OnEnable()
    {
        if (healthManager)
        {
            healthManager.OnReceiveDamage += OnDamageReceive;
        }
    }

    private void OnDisable()
    {
        if (healthManager)
        {
            healthManager.OnReceiveDamage -= OnDamageReceive;
        }
    }

    void OnDamageReceive()
    {
        for (int i = 0; i < ObjectToHideOnDeath.Length; i++)
        {
            ObjectToHideOnDeath[i].SetActive(false);
        }
    }
}
