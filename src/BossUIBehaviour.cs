/*
 * Links each boss's health manager to one boss life bar, which all bosses share through a static
 * field. The bar is loaded and instantiated the first time any boss is enabled. Display and hide
 * calls do nothing until the bar exists, and disabling resets the boss's life before hiding the
 * bar.
 */
using Magic;
using Magic.UI;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class BossUIBehaviour : MagicBehavior, IOnAwake, IOnDisable
{
    public static UIModule lifeBarModule;

    public ClassicHealthManager health;
    public Sprite bossIcon;

    public void OnAwake()
    {

    }


    public void OnEnable()
    {
        if (lifeBarModule == null)
        {
            // The loaded prefab is instantiated in SetupLifeBar, which runs as the callback when
            // loading ends.
            SingletonNoEdit<ResourceLoader>.singleton.LoadSingle(UIObjectsList.List.bossLifeBarUI, false, SetupLifeBar);
        }
        else
        {
            SetupLifeBar();
        }
    }

    void SetupLifeBar()
    {
        if (lifeBarModule == null)
        {
            lifeBarModule = PoolManager.Instantiate(UIObjectsList.List.bossLifeBarUI).Item1.GetComponent<UIModule>();
        }

        var lifeBar = lifeBarModule.GetComponentInChildren<DeathApprenticeBossLifeBar>();

        // health receives the bar even when it is null, but the portrait is only changed on a bar
        // that was found.
        health.LifeBar = lifeBar;

        if (lifeBar != null)
        {
            lifeBar.ChangePortrait(bossIcon);
        }
    }

    public void DisplayLifeBar()
    {
        if (lifeBarModule)
        {
            lifeBarModule.DisplayUI(false);
        }
    }
    
    public void HideLifeBar()
    {
        if (lifeBarModule)
        {
            lifeBarModule.HideUI(false);
        }
    }

    protected override void LinkAllDependencies()
    {
        if (health == null)
        {
            health = controller.GetComponentInChildren<ClassicHealthManager>();
        }
    }

    public void OnDisableBehavior()
    {
        if (lifeBarModule)
        {
            health.InitLife();
            lifeBarModule.HideUI();
        }
    }
}
