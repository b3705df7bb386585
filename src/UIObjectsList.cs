/*
 * Project-level asset registry for UI prefabs, reached through the static List property, plus
 * static lists where UI instances are kept for shared access.
 */
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;

public class UIObjectsList : GenericUIObjectsList
{
    /// <summary>
    /// The as-cast yields null when the generic singleton instance is not a UIObjectsList.
    /// </summary>
    public static UIObjectsList List => SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance as UIObjectsList;

    public MagicAsset weaponOverrideSelectorMenu;
    public MagicAsset pickableInfoUI;

    public MagicAsset inputListenerUI;

    public MagicAsset bossLifeBarUI;

    /// <summary>
    /// Exposes this asset to code working through the GenericUIObjectsList base type.
    /// </summary>
    public override MagicAsset InputListenerUI => inputListenerUI;

    /// <summary>
    /// Static lists are not serialized with the asset and are shared by all code in the running
    /// session.
    /// </summary>
    public static List<ProgressBarUI> availableLifeBars = new List<ProgressBarUI>();
    public static List<ProgressBarUI> availableManaBars = new List<ProgressBarUI>();
    public static List<RestWeaponUI> availableWeaponInfo = new List<RestWeaponUI>();
    public static List<DeathApprenticeCurrencyUI> availableCurrencyInfo = new List<DeathApprenticeCurrencyUI>();
    public static List<UIAnima> uiAnima = new List<UIAnima>();
    public static List<EffectFeedbackUIManager> statuUIManagers = new List<EffectFeedbackUIManager>();

    public static List<WeaponDisplayHUD> additionalWeaponsUI = new List<WeaponDisplayHUD>();

    public CollectibleInfoUI collectibleUI;
}
