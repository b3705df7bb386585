/*
 * Binds pooled HUD widgets to one player's health, mana, anima, currency, weapon info and status
 * managers, and controls their visibility. On enable, LinkLifeAndManaBar takes the first free
 * widget from each UIObjectsList pool and finds the HUDLink container. On disable,
 * UnlinkLifeAndManaBar puts the life, mana, currency, anima and status widgets back and clears the
 * references, so they can be linked again. ShowHideAllUI toggles all linked widgets together, but
 * the forceHideAllUI handle overrides any show request, and ModifierRefresh reapplies visibility
 * when that handle changes.
 */
using System;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.UI;

public class PlayerUIBehavior : MagicBehavior, IOnDisable
{
    public ClassicHealthManager health;
    public ManaManager mana;
    public RestingWeaponBehavior restWeapons;
    public AnimaManager animaManager;
    public StatusFeedbackHandler statusFeedbackHandler;
    public DamageReceiver damageReceiver;

    /// <summary>
    /// While this is true, ShowHideAllUI always hides, and DisplayTrashWeapon hides both weapon
    /// panels, whatever the request.
    /// </summary>
    public HandleBool forceHideAllUI = new HandleBool(false, "Force hide all UI", typeof(PlayerUIBehavior));

    DeathApprenticeCurrencyUI currencyUI;

    Magic.UI.InGameNotificationUI notificationUI;

    public DeathApprenticeCurrencyUI CurrencyUI => currencyUI;

    /// <summary>
    /// Raised with the handle's stored value after it changes; all subscribers are cleared on
    /// disable.
    /// </summary>
    public event Action<bool> ForceHideAllUIChanged;

    /// <summary>
    /// HUD container found in a linked widget's hierarchy; DisplayUI, HideUI and ShowHideAllUI do
    /// nothing with it while it is null.
    /// </summary>
    HUDLink barLinker;

    public void OnEnable()
    {
        // Linking must come before ShowHideAllUI, so the widgets being shown are this player's.
        LinkLifeAndManaBar();

        GetInGameNotificationUI();

        forceHideAllUI.OnValueChanged += ModifierRefresh;

        ShowHideAllUI(true);

        // Starts with the trash display hidden and the weapon info panel shown, unless forced
        // hiding is on.
        DisplayTrashWeapon(false);
    }
    
    public void OnDisableBehavior() // OnDisable has been already defined 
    {
        forceHideAllUI.OnValueChanged -= ModifierRefresh;

        // Unlinking first clears the widget references, so the following ShowHideAllUI(false) only
        // reaches the weapon info panel, the weapon displays, the collectible UI and the
        // notification UI.
        UnlinkLifeAndManaBar();

        ShowHideAllUI(false);

        ForceHideAllUIChanged = null;
    }

    public bool UIState()
    {
        // Needs a linked life bar; reports whether it is active in the hierarchy, which
        // ShowHideAllUI toggles.
        return health.LifeBar.gameObject.activeInHierarchy;
    }

    void ModifierRefresh(bool value)
    {
        // Compares the handle's current value with the value passed by the change event, and acts
        // only when they differ. With a stored true and an incoming false, all UI is hidden and
        // subscribers receive true.
        bool storedValue = forceHideAllUI.GetValue(controller);

        if (storedValue != value)
        {
            ShowHideAllUI(!storedValue);

            ForceHideAllUIChanged?.Invoke(storedValue);
        }
    }

    public void DisplayTrashWeapon(bool display)
    {
        // Forced hiding overrides the display request and hides both panels.
        if (forceHideAllUI.GetValue(controller))
        {
            restWeapons.fightComp.TrashWeaponDisplay?.HideUI();
            restWeapons.WeaponsInfoUI?.HideUI();
        }
        else
        {
            // The trash display and the weapon info panel are shown one at a time: true shows the
            // trash display and hides the info panel, and false does the reverse.
            if(display)
            {
                restWeapons.fightComp.TrashWeaponDisplay?.DisplayUI();
                restWeapons.WeaponsInfoUI?.HideUI();
            }
            else
            {
                restWeapons.fightComp.TrashWeaponDisplay?.HideUI();
                restWeapons.WeaponsInfoUI?.DisplayUI();
            }
        }
    }

    public void ShowHideAllUI(bool enable)
    {
        // Forced hiding turns any show request into a hide.
        if (forceHideAllUI.GetValue(controller))
            enable = false;

        if (health.LifeBar)
            health.LifeBar.gameObject.SetActive(enable);

        if (mana.manaBar)
            mana.manaBar.gameObject.SetActive(enable);

        if (animaManager && animaManager.uiAnima)
            animaManager.uiAnima.gameObject.SetActive(enable);
            
        if(currencyUI)
        {
            if(enable)
                currencyUI.DisplayUI();
            else
                currencyUI.HideUI();
        }
        

        if (restWeapons.WeaponsInfoUI)
        {
           if(enable)
                restWeapons.WeaponsInfoUI.DisplayUI();
            else
                restWeapons.WeaponsInfoUI.HideUI();
        }

        if (restWeapons.fightComp)
        {
            if (enable)
            {
                restWeapons.fightComp.WeaponDisplayScythe?.DisplayUI();
                restWeapons.fightComp.WeaponDisplayAdditional1?.DisplayUI();
                restWeapons.fightComp.WeaponDisplayAdditional2?.DisplayUI();
            }
            else
            {
                restWeapons.fightComp.WeaponDisplayScythe?.HideUI();
                restWeapons.fightComp.WeaponDisplayAdditional1?.HideUI();
                restWeapons.fightComp.WeaponDisplayAdditional2?.HideUI();
            }
        }

        if (UIObjectsList.List.collectibleUI)
        {
            if (enable)
                UIObjectsList.List.collectibleUI.DisplayUI();
            else
                UIObjectsList.List.collectibleUI.HideUI();
        }

        if (statusFeedbackHandler && statusFeedbackHandler.UIManager)
        {
            if (enable)
                statusFeedbackHandler.UIManager.DisplayUI();
            else
                statusFeedbackHandler.UIManager.HideUI();
        }

        // This method only hides the notification UI and never shows it.
        if (notificationUI && !enable)
        {
            notificationUI.HideUI();
        }

        if (barLinker)
        {
            // The container's extra HUD objects follow the same flag.
            for (int i = 0; i < barLinker.additionnalHUDElements.Length; i++)
            {
                barLinker.additionnalHUDElements[i].SetActive(enable);
            }
        }
    }

    /// <summary>
    /// Method to call to use the PlayerUIBehavior.
    /// If the player is already display this method don't change anything (except the display of all the ui element unlocked in game)
    /// </summary>
    public void DisplayUI()
    {
        if (barLinker)
            barLinker.DisplayUI(true);
    }

    /// <summary>
    /// Method to call to remove the PlayerUIBehavior.
    /// Need to call the DisplayUI method before using this method.
    /// </summary>
    public void HideUI()
    {
        if (barLinker)
            barLinker.HideUI(true);
    }

    void LinkLifeAndManaBar()
    {
        // Each block binds a widget only if none is bound and the pool is not empty. It takes
        // index 0 and removes it, so a later link cannot take the same widget.
        if (health.LifeBar == null && UIObjectsList.availableLifeBars.Count > 0)
        {
            health.LifeBar = UIObjectsList.availableLifeBars[0];
            health.LifeBar.InitProgressBar(health.CurrentMaxLife);
            UIObjectsList.availableLifeBars.RemoveAt(0);

            if(health.LifeBar is DeathApprenticeLifeBarUI apprenticeLifeBarUI)
            {
                apprenticeLifeBarUI.LinkToPlayer(damageReceiver, health);
            }

            // The container is the life bar's grandparent; the later blocks look for it only if
            // this step did not set it.
            barLinker = health.LifeBar.transform.parent.parent.GetComponent<HUDLink>();
        }

        if (mana.manaBar == null && UIObjectsList.availableManaBars.Count > 0)
        {
            mana.manaBar = UIObjectsList.availableManaBars[0];
            mana.manaBar.InitProgressBar(mana.CurrentMaxMana);
            UIObjectsList.availableManaBars.RemoveAt(0);

            if (!barLinker)
                barLinker = mana.manaBar.transform.parent.parent.GetComponent<HUDLink>();
        }

        if (restWeapons.WeaponsInfoUI == null && UIObjectsList.availableWeaponInfo.Count > 0)
        {
            // The weapon info widget is initialised and removed from the pool, but no reference to
            // it is stored here.
            UIObjectsList.availableWeaponInfo[0].Init();
            UIObjectsList.availableWeaponInfo.RemoveAt(0);
        }

        if(currencyUI == null && UIObjectsList.availableCurrencyInfo.Count > 0)
        {
            currencyUI = UIObjectsList.availableCurrencyInfo[0];
            currencyUI.UpdateCurrencyValue(true);
            UIObjectsList.availableCurrencyInfo.RemoveAt(0);
        }

           
        if (animaManager.uiAnima == null && UIObjectsList.uiAnima.Count > 0)
        {
            animaManager.uiAnima = UIObjectsList.uiAnima[0];
            animaManager.uiAnima.Resetparticle();
            UIObjectsList.uiAnima.RemoveAt(0);

            // Here the container is looked up from the anima manager's own parent, not from the
            // widget.
            if (!barLinker)
                barLinker = animaManager.transform.parent.GetComponent<HUDLink>();
        }

        if (statusFeedbackHandler.UIManager == null && UIObjectsList.statuUIManagers.Count > 0)
        {
            statusFeedbackHandler.UIManager = UIObjectsList.statuUIManagers[0];
            UIObjectsList.statuUIManagers.RemoveAt(0);

            if (!barLinker)
                barLinker = statusFeedbackHandler.transform.parent.GetComponent<HUDLink>();
        }

        // Shown only if some widget provided a container.
        if (barLinker)
        {
            barLinker.DisplayUI();
        }
    }

    public void DisplayTutorial(string tutoName)
    {
        // Looks up the module by name; when no module is returned, nothing is displayed.
        UIModule tutoPanel = SingletonNoEdit<UIModuleManager>.singleton.GetModule(tutoName);

        if(tutoPanel)
        {
            tutoPanel.DisplayUI(false);
        }
    }

    void UnlinkLifeAndManaBar()
    {
        if (health && health.LifeBar)
        {
            // Each widget goes back to its pool through AddUniqueList and its reference is
            // cleared, reversing LinkLifeAndManaBar.
            MagicGameObject.AddUniqueList(UIObjectsList.availableLifeBars, health.LifeBar);
            health.LifeBar = null;
        }

        if (mana && mana.manaBar)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.availableManaBars, mana.manaBar);
            mana.manaBar = null;
        }

        if (currencyUI)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.availableCurrencyInfo, currencyUI);
            currencyUI = null;
        }

        // The anima and status widgets are returned and their references cleared, so
        // LinkLifeAndManaBar takes them from the pools again on re-enable.
        if (animaManager && animaManager.uiAnima)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.uiAnima, animaManager.uiAnima);
            animaManager.uiAnima = null;
        }

        if (statusFeedbackHandler && statusFeedbackHandler.UIManager)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.statuUIManagers, statusFeedbackHandler.UIManager);
            statusFeedbackHandler.UIManager = null;
        }


        if (barLinker)
        {
            // The container is hidden and dropped; the next link finds it again.
            barLinker.HideUI();
            barLinker = null;
        }
    }

    private void GetInGameNotificationUI()
    {
        UIModule tmp = SingletonNoEdit<UIModuleManager>.singleton.GetModule("InGameNotificationUI");
        // The as-cast leaves notificationUI null if the module is missing or of another type, and
        // ShowHideAllUI then skips it.
        notificationUI = tmp as Magic.UI.InGameNotificationUI;
    }

    protected override void LinkAllDependencies()
    {
        // Fills only references not set in the inspector, searching the controller's children.
        if (health == null)
            health = controller.GetComponentInChildren<ClassicHealthManager>();

        if (mana == null)
            mana = controller.GetComponentInChildren<ManaManager>();

        if (restWeapons == null)
            restWeapons = controller.GetComponentInChildren<RestingWeaponBehavior>();

        if(animaManager == null)
            animaManager = controller.GetComponentInChildren<AnimaManager>();

        if(damageReceiver == null)
            damageReceiver = controller.GetComponentInChildren<DamageReceiver>();

        if (statusFeedbackHandler == null)
            statusFeedbackHandler = controller.GetComponentInChildren<StatusFeedbackHandler>();
    }
}
