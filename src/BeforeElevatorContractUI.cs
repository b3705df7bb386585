/*
 * Drives one contract card in the before-elevator choice. InitUI stores the parent screen and the
 * contract, then Refresh draws the contract's effects, fills the take and quest effect panels,
 * builds the title from localization terms and colours the card from the state
 * BeforeElevatorManager reports. Input handlers are gated both by the card's own InputEnabled and
 * by the parent's, and a click locks the parent before the choice animation runs. StartFeedback
 * plays the weapon gift feedback when the contract begins with a weapon gift. Listeners on
 * OnFeedbackDoneOnce run once when that feedback ends.
 */
using DefaultNamespace.General;
using I2.Loc;
using Magic;
using Magic.Helpers;
using Magic.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BeforeElevatorContractUI : MonoBehaviour
{
    public BeforeElevatorContractData AssociatedContract { get; private set; }

    public InstantEffectUI instantEffectUI = new InstantEffectUI();
    public InstantEffectUI questEffectUI = new InstantEffectUI();

    public TextMeshProUGUI questTitle;

    public GameObject succedImage, failedImage;

    public Image[] backgroundImage;
    public Color backgroundSuceedColor = Color.green;
    public Color backgroundFailedColor = Color.red;
    public Animator animator;
    public bool InputEnabled { get; private set; } = true;

    private BeforeElevatorUI parent;
    /// <summary>
    /// Cleared after each firing, so handlers must subscribe again for every feedback.
    /// </summary>
    public event Action OnFeedbackDoneOnce;

    [Serializable]
    public class InstantEffectUI
    {
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI textEffect;
        public Image imageEffect;
        public Image bigImageEffect;
        public BEWeaponStaticFeedbackUI weaponFeedbackUI;
        public Image yellowImage;
        public Image blueImage;
        public Image redImage;
    }

    public bool StartFeedback()
    {
        // The as cast gives null for any begin effect that is not a weapon gift, and the method
        // then returns false so the caller knows no feedback was started.
        GiveWeaponInstantEffectData giftEffect = SingletonNoEdit<BeforeElevatorManager>.singleton.GetContract(AssociatedContract).BeginEffectData as GiveWeaponInstantEffectData;
        if (giftEffect != null)
        {
            Flag newWeapon = giftEffect.GetWeapon();
            int rarity = (int)SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(newWeapon).rarity;
            // Slot 2 when the first player's melee component already holds an additional weapon
            // flag, otherwise 1. A missing player or component also gives 1, since the
            // null-conditional chain ends in null.
            int weaponSlot = PlayerSpawner.GetFirstPlayer()?.GetSpecificMagicBehavior<PlayerMeleeFightComponent>()?.CurrentAdditional1WeaponFlag != null ? 2 : 1;
            // Need to setup this hack because of hardcoded stupidness of the INS module crap
            if (instantEffectUI.weaponFeedbackUI.data.disableBigImage)
            {
                instantEffectUI.bigImageEffect.gameObject.SetActive(false);
            }
            // Subscribes on every call; OnFeedbackDoneInternal passes the end of the weapon
            // feedback on to this card's one-shot listeners.
            instantEffectUI.weaponFeedbackUI.OnFeedbackDone += OnFeedbackDoneInternal;
            instantEffectUI.weaponFeedbackUI.StartFeedback(rarity, weaponSlot, newWeapon);

            parent.onWeaponFeedbackBegin?.Execute(this);

            return true;
        }

        return false;
    }

    void OnFeedbackDoneInternal()
    {
        instantEffectUI.weaponFeedbackUI.OnFeedbackDone -= OnFeedbackDoneOnce;
        OnFeedbackDoneOnce?.Invoke();
        OnFeedbackDoneOnce = null;
    }

    private void OnDisable()
    {
        ShowDebugUI(false);
    }

    public void InitUI(BeforeElevatorContractData contract, BeforeElevatorUI parentUI, bool isEnabled = true)
    {
        parent = parentUI;
        AssociatedContract = contract;
        // Refresh runs with comeFromInit true so a BigImage effect is shown, and input is enabled
        // only after the card is filled. Every other member reads AssociatedContract or parent, so
        // InitUI has to run first.
        Refresh(true);
        InputEnabled = isEnabled;
    }


    public void Refresh(bool comeFromInit)
    {
        // Refresh effects
        InstantEffectData onTake = null;
        // Both start null, so a random list that draws nothing leaves its panel fully hidden by
        // SetupInstantEffectUI.
        InstantEffectData questOnTake = null;
        // Draws the effects anew on every refresh; a random one is drawn from the level-seeded
        // generator, so it stays the same as a static one does.
        AssociatedContract.Effects.SelectEffects(ref onTake, ref questOnTake);

        SetupInstantEffectUI(instantEffectUI, onTake, comeFromInit);
        SetupInstantEffectUI(questEffectUI, questOnTake, comeFromInit);

        //Refresh title
        string titleString = null;
        // The quest's own term becomes the title only when the contract has a quest, that quest is
        // set, and a before-event quest is also flagged. Otherwise the contract's term is used.
        if (AssociatedContract.HasQuest && AssociatedContract.QuestContract != null && AssociatedContract.HasBeforeEventQuest)
        {
            titleString = LocalizationManager.GetTermTranslation(AssociatedContract.QuestContract.QuestLocKey, true);
        }
        else
        {
            titleString = LocalizationManager.GetTermTranslation(AssociatedContract.ContractLocKey, true);
        }

        if (AssociatedContract.HasBeforeEventQuest && AssociatedContract.BeforeEventQuest != null)
        {
            // Appends the before-event quest on a new line. If the first translation came back
            // null, the newline is skipped and the title is just the before-event text.
            titleString += ((titleString != null ? "\n" : "")) + LocalizationManager.GetTermTranslation(AssociatedContract.BeforeEventQuest.QuestLocKey, true);
        }

        questTitle.SetText(titleString);

        // The state is read from the manager on each refresh rather than kept on the card. A state
        // other than the three handled leaves colours and badges as they were.
        BeforeElevatorContract.EState contractState = SingletonNoEdit<BeforeElevatorManager>.singleton.GetContractState(AssociatedContract);
        switch (contractState)
        {
            case BeforeElevatorContract.EState.IN_PROGRESS:
                {
                    for (int i = 0; i < backgroundImage.Length; i++)
                    {
                        backgroundImage[i].color = Color.white;
                    }
                    succedImage.SetActive(false);
                    failedImage.SetActive(false);

                    // The progress suffix is added only for cards without a parent screen; for
                    // example, a quest at 3 of 5 gets "(3/5)" in small yellow italics. It is
                    // appended after SetText, so each Refresh rebuilds the title first.
                    if (AssociatedContract.DisplayProgression && parent == null)
                    {
                        BeforeElevatorContract contract = SingletonNoEdit<BeforeElevatorManager>.singleton.GetContract(AssociatedContract);
                        if (contract != null)
                        {
                            questTitle.text += $" <color=yellow><i><size=25>({contract.QuestContract.CurrentQuestValue}/{AssociatedContract.QuestContract.LimitNumber})</size></i></color>";
                        }
                    }
                }
                break;
            case BeforeElevatorContract.EState.SUCCESS:
                {
                    for (int i = 0; i < backgroundImage.Length; i++)
                    {
                        backgroundImage[i].color = backgroundSuceedColor;
                    }
                    succedImage.SetActive(true);
                    failedImage.SetActive(false);
                }
                break;
            case BeforeElevatorContract.EState.FAILED:
                {
                    for (int i = 0; i < backgroundImage.Length; i++)
                    {
                        backgroundImage[i].color = backgroundFailedColor;
                    }

                    succedImage.SetActive(false);
                    failedImage.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// Hides every part first so a card that showed another effect keeps nothing stale. The title
    /// and colour images may be unassigned, but the text, image and big image parts must be set.
    /// </summary>
    void SetupInstantEffectUI(InstantEffectUI instantEffectUI, InstantEffectData data, bool comeFromInit)
    {
        instantEffectUI.imageEffect.gameObject.SetActive(false);
        instantEffectUI.textEffect.gameObject.SetActive(false);
        instantEffectUI.bigImageEffect.gameObject.SetActive(false);
        instantEffectUI.titleText?.gameObject.SetActive(false);
        instantEffectUI.yellowImage?.gameObject.SetActive(false);
        instantEffectUI.redImage?.gameObject.SetActive(false);
        instantEffectUI.blueImage?.gameObject.SetActive(false);

        if (data == null)
        {
            return;
        }

        if (data.hasTitle)
        {
            instantEffectUI.titleText.SetText(data.GetUITitle());
        }
        instantEffectUI.titleText?.gameObject.SetActive(data.hasTitle);

        // At most one colour image is shown; any colour not listed leaves all three hidden.
        switch (data.uiColor)
        {
            case InstantEffectData.EUIColor.Blue:
                instantEffectUI.blueImage?.gameObject.SetActive(true);
                break;
            case InstantEffectData.EUIColor.Red:
                instantEffectUI.redImage?.gameObject.SetActive(true);
                break;
            case InstantEffectData.EUIColor.Yellow:
                instantEffectUI.yellowImage?.gameObject.SetActive(true);
                break;
        }

        switch (data.uiType)
        {
            case InstantEffectData.EUIType.Text:
                {
                    instantEffectUI.textEffect.gameObject.SetActive(true);
                    instantEffectUI.textEffect.SetText(data.GetUIText());
                }
                break;
            case InstantEffectData.EUIType.TextAndImage:
                {
                    instantEffectUI.textEffect.gameObject.SetActive(true);
                    instantEffectUI.imageEffect.gameObject.SetActive(true);
                    instantEffectUI.textEffect.SetText(data.GetUIText());
                    instantEffectUI.imageEffect.sprite = data.GetUISprite();
                }
                break;
            case InstantEffectData.EUIType.BigImage:
                {
                    // Outside InitUI the big image, hidden above, stays hidden while its sprite is
                    // still updated.
                    if (comeFromInit)
                    {
                        instantEffectUI.bigImageEffect.gameObject.SetActive(true);
                    }
                    instantEffectUI.bigImageEffect.sprite = data.GetUISprite();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A single instance is reused for every show; only its value is rewritten.
    /// </summary>
    protected DebugUIDataStruc debugUIData = new DebugUIDataStruc();
    public void OnClick()
    {
        // && binds tighter than ||, so this reads: the card is disabled, or a parent exists whose
        // input is disabled.
        if (!InputEnabled || parent && !parent.InputEnabled)
        {
            return;
        }

        // Turns the parent's input off first, since every card's handlers check the parent's
        // InputEnabled before acting. The choice itself is passed on only by
        // OnChoosedAnimationDone.
        parent.EnableInput(false);
        parent.onValidateButtonActions?.Execute(this);
        animator.SetTrigger("Choosed");
    }
    public void OnSelected()
    {
        if (!InputEnabled || parent && !parent.InputEnabled)
        {
            return;
        }
        // Only cards in the parent's proposed list switch the selection and play the selected
        // animation; the debug entry is shown for any card.
        if (parent.proposedContractsUI.Contains(this))
        {
            parent.OnContractSelectedSwitch(this);
            animator.SetBool("Selected", true);
        }
        ShowDebugUI(true);
    }
    public void OnUnselected()
    {
        if (!InputEnabled || parent && !parent.InputEnabled)
        {
            return;
        }
        animator.SetBool("Selected", false);
        ShowDebugUI(false);
    }
    public void PlayRerollAnim()
    {
        animator.SetTrigger("Reroll");
    }
    public void PlayFinalValidationAnim()
    {
        animator.SetTrigger("FinalValidation");
    }
    public void OnChoosedAnimationDone()
    {
        parent.OnContractChoice(AssociatedContract);
    }

    void ShowDebugUI(bool show)
    {
        DebugUIAll debugUI = (DebugUIAll)SingletonNoEdit<UIModuleManager>.singleton.GetModule("DebugUI");
        if (debugUI != null)
        {
            debugUIData.value = AssociatedContract?.name;
            // Showing stores the shared data under a fixed key; hiding writes null under the same
            // key.
            debugUI.DebugScriptToUiText["Current BE Contract Data"] = show ? debugUIData : null;
        }
    }
}
