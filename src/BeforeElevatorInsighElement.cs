/*
 * Shows the outcome of a finished before-elevator contract in an insight panel. InitUI reads the
 * contract's current state. Success or failure sets the title term, the matching badge, the text
 * and background colours, and runs the matching GameAction array with this element. It then shows
 * the contract's quest effect, or hides the quest info when there is none. A success whose effect
 * has no UI colour shows disaterAvoid instead.
 */
using Magic;
using Magic.Helpers;
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BeforeElevatorInsighElement : InsightElement
{
    /// <summary>
    /// Colours for one outcome: one for the state text and one for every background image.
    /// </summary>
    [System.Serializable]
    public class StateColor
    {
        public Color textColor;
        public Color backgroundColor;
    }
    public GameObject questInfoHolder;
    public TextMeshProUGUI stateText;
    public TextMeshProUGUI mainText;
    public TextMeshProUGUI textEffect;
    public Image imageEffect;
    public Image bigImageEffect;
    public GameObject disaterAvoid;
    public GameObject succeedImage;
    [I2Term]
    public string succeedTerm;
    public GameObject failedImage;
    [I2Term]
    public string failedTerm;
    public GameObject failedBonusImage;
    public Image[] backgroundImages;

    /// <summary>
    /// Run with this element as argument when InitUI sees the matching state; a null array is
    /// skipped.
    /// </summary>
    public GameAction[] onSucceed;
    public GameAction[] onFailed;

    public StateColor succeedColor;
    public StateColor failedColor;

    public void InitUI(BeforeElevatorContract contract)
    {
        // Only SUCCESS and FAILED are handled. Any other state keeps the previous title, badges
        // and colours and goes straight to the effect display.
        BeforeElevatorContract.EState contractState = contract.CurrenteState;
        switch (contractState)
        {
            case BeforeElevatorContract.EState.SUCCESS:
                {
                    titleText.Term = succeedTerm;
                    succeedImage.SetActive(true);
                    failedImage.SetActive(false);
                    stateText.color = succeedColor.textColor;
                    for (int i = 0; i < backgroundImages.Length; i++)
                    {
                        backgroundImages[i].color = succeedColor.backgroundColor;
                    }
                    if (onSucceed != null)
                    {
                        onSucceed.Execute(this);
                    }
                }
                break;
            case BeforeElevatorContract.EState.FAILED:
                {
                    titleText.Term = failedTerm;
                    succeedImage.SetActive(false);
                    failedImage.SetActive(true);
                    stateText.color = failedColor.textColor;
                    for (int i = 0; i < backgroundImages.Length; i++)
                    {
                        backgroundImages[i].color = failedColor.backgroundColor;
                    }
                    if (onFailed != null)
                    {
                        onFailed.Execute(this);
                    }
                }
                break;
        }

        // Every effect part is hidden before deciding what to show; mainText may be unassigned.
        imageEffect.gameObject.SetActive(false);
        textEffect.gameObject.SetActive(false);
        bigImageEffect.gameObject.SetActive(false);
        mainText?.gameObject.SetActive(false);
        if (contract.QuestEffectData != null)
        {
            // For example, a success whose quest effect has uiColor None hides the quest info and
            // shows disaterAvoid, with no effect text.
            if (contract.CurrenteState == BeforeElevatorContract.EState.SUCCESS && contract.QuestEffectData.uiColor == InstantEffectData.EUIColor.None)
            {
                questInfoHolder.SetActive(false);
                disaterAvoid.SetActive(true);
            }
            else
            {
                // The bonus badge shows only for a failure with a blue effect. The other branches
                // never touch it, so there it keeps whatever state it had.
                failedBonusImage.SetActive(contract.CurrenteState == BeforeElevatorContract.EState.FAILED && (contract.QuestEffectData.uiColor == InstantEffectData.EUIColor.Blue));
                questInfoHolder.SetActive(true);
                disaterAvoid.SetActive(false);
                if (contract.QuestEffectData.hasTitle && mainText != null)
                {
                    mainText.SetText(contract.QuestEffectData.GetUITitle());
                }
                mainText?.gameObject.SetActive(contract.QuestEffectData.hasTitle);
                switch (contract.QuestEffectData.uiType)
                {
                    case InstantEffectData.EUIType.Text:
                        {
                            textEffect.gameObject.SetActive(true);
                            textEffect.SetText(contract.QuestEffectData.GetUIText());
                        }
                        break;
                    case InstantEffectData.EUIType.TextAndImage:
                        {
                            textEffect.gameObject.SetActive(true);
                            imageEffect.gameObject.SetActive(true);
                            textEffect.SetText(contract.QuestEffectData.GetUIText());
                            imageEffect.sprite = contract.QuestEffectData.GetUISprite();
                        }
                        break;
                    case InstantEffectData.EUIType.BigImage:
                        {
                            // Unlike the contract card, this always shows the big image, not only
                            // on first init.
                            bigImageEffect.gameObject.SetActive(true);
                            bigImageEffect.sprite = contract.QuestEffectData.GetUISprite();
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        else
        {
            // With no quest effect the quest info is hidden, and disaterAvoid is left as it was.
            questInfoHolder.SetActive(false);
        }
    }
}
