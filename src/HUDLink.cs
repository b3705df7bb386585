/*
 * Registers the HUD's life bar, mana bar, weapon info, currency display, animator and status
 * manager into the matching UIObjectsList collections on Awake, through AddUniqueList, so other
 * code can reach them there. Unassigned references are skipped. The module hides itself whenever
 * its object is disabled.
 */
using Magic.UI;
using UnityEngine;
using Magic.Helpers;

public class HUDLink : UIModule
{
    public ProgressBarUI lifeBartolink;
    public ProgressBarUI manaBartolink;
    public RestWeaponUI weaponInfoToLink;
    public DeathApprenticeCurrencyUI currencyInfoLink;
    public UIAnima uiAnima;
    public EffectFeedbackUIManager statuUIManager;


    //Other element that are not a UIModule
    public GameObject[] additionnalHUDElements;

    public override void Awake()
    {
        base.Awake();

        if (lifeBartolink)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.availableLifeBars, lifeBartolink);
        }
        if (manaBartolink)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.availableManaBars, manaBartolink);
        }
        if (weaponInfoToLink)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.availableWeaponInfo, weaponInfoToLink);
        }
        if (currencyInfoLink)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.availableCurrencyInfo, currencyInfoLink);
        }
        if (uiAnima)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.uiAnima, uiAnima);
        }
        if (statuUIManager)
        {
            MagicGameObject.AddUniqueList(UIObjectsList.statuUIManagers, statuUIManager);
        }
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {
        // Every disable hides the module, so a later enable does not show it again by itself.
        HideUI();
    }
}
