/*
 * Shows a challenge's state on screen. SetChallenge subscribes to the challenge's OnStateChanged,
 * and each change toggles the wait, go and end panels, fills the begin or end texts and restarts
 * the fade coroutine. Update refreshes the launch countdown text and, for a running challenge
 * whose before quest is a timer, the elapsed timer. All fades use unscaled time, so they still
 * play while the game is frozen.
 */
using System.Collections;
using I2.Loc;
using Magic.Helpers;
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeGPEUI : UIModule {
    /// <summary>
    /// Two digits on each side of the point, so 1.234 seconds shows as 01.23.
    /// </summary>
    const string TIMER_FORMAT = "{0:00.00}";
    
    public GameObject endChallengePart;
    public CanvasGroup endChallengeCanvasGroup;
    public float endChallengeStay = 3f;
    public float endChallengeDecay = 1f;
    public GameObject endChallengeSuccessGO;
    public GameObject endChallengeFailedGO;

    public TextMeshProUGUI endChallengeTitle;
    public TextMeshProUGUI endChallengeDesc;

    public GameObject endChallengeSuccessFX;
    public GameObject endChallengeFailedFX;

    [I2Term] public string succeedLocKey;
    public Color succeedTextColor;
    [I2Term] public string failedLocKey;
    public Color failedTextColor;

    public GameObject waitToRunPart;
    public TextMeshProUGUI waitTimerText;
    public TextMeshProUGUI challengeTitleText;
    public TextMeshProUGUI challengeDescText;
    public GameObject waitTimerPart;
    public GameObject waitInputPart;
    public TimerUI timerUI;

    public GameObject goPart;
    public CanvasGroup goCanvasGroup;
    public float goStayTime = 2f;
    public float goDecayTime = 0.5f;

    public ChallengeGPE CurrentChallenge { get; private set; }

    /// <summary>
    /// Detaches from the previous challenge first, so only one challenge drives this UI; passing
    /// null just detaches.
    /// </summary>
    public void SetChallenge(ChallengeGPE challenge) {
        if (CurrentChallenge != null) {
            CurrentChallenge.OnStateChanged -= OnChallengeStateChanged;
        }

        CurrentChallenge = challenge;
        
        if (CurrentChallenge != null) {
            CurrentChallenge.OnStateChanged += OnChallengeStateChanged;
        }
    }

    /// <summary>
    /// Runs after the challenge has updated CurrentState, so the panels read the new state.
    /// </summary>
    void OnChallengeStateChanged(ChallengeGPE.EState previousState, ChallengeGPE.EState nextState) {
        UpdateObjects();

        if (nextState == ChallengeGPE.EState.WAIT_TO_RUN)
            DisplayBeginText();

        if (nextState == ChallengeGPE.EState.FAILED || nextState == ChallengeGPE.EState.SUCCEED)
            DisplayEndText();
    }

    void DisplayBeginText() {
        challengeTitleText.text = LocalizationManager.GetTermTranslation(CurrentChallenge.data.challengeTitleLocKey);
        string locDesc = LocalizationManager.GetTermTranslation(CurrentChallenge.data.challengeDescLocKey);
        if (CurrentChallenge.data.hasBeforeQuest)
        {
            // For a timer before quest, the description is formatted with the quest's time, which
            // fills a {0} placeholder in the translated text.
            if (CurrentChallenge.data.beforeQuest is TimerQuestContractData t)
            {
                locDesc = string.Format(locDesc, t.time);
            }
        }

        challengeDescText.text = locDesc;
    }
        
    void DisplayEndText() {
        // The title comes from this UI's fixed keys, and the description is one random entry from
        // the challenge data's list for that outcome.
        string locKeyTextToSwap = CurrentChallenge.CurrentState == ChallengeGPE.EState.SUCCEED ? succeedLocKey : failedLocKey;
        string actualLocText = CurrentChallenge.CurrentState == ChallengeGPE.EState.SUCCEED ? CurrentChallenge.data.successLocKey[Random.Range(0, CurrentChallenge.data.successLocKey.Count)] : CurrentChallenge.data.failedLocKey[Random.Range(0, CurrentChallenge.data.failedLocKey.Count)];

        endChallengeTitle.text = LocalizationManager.GetTermTranslation(locKeyTextToSwap);
        endChallengeDesc.text = LocalizationManager.GetTermTranslation(actualLocText);
        endChallengeTitle.color = CurrentChallenge.CurrentState == ChallengeGPE.EState.SUCCEED ? succeedTextColor : failedTextColor;

        if (endChallengeSuccessFX != null)
            endChallengeSuccessFX?.SetActive(CurrentChallenge != null && CurrentChallenge.CurrentState == ChallengeGPE.EState.SUCCEED);
        if (endChallengeFailedFX != null)
            endChallengeFailedFX?.SetActive(CurrentChallenge != null && CurrentChallenge.CurrentState == ChallengeGPE.EState.FAILED);
    }

    /// <summary>
    /// Each part is shown only in its own state; with no challenge, every part is hidden.
    /// </summary>
    void UpdateObjects() {
        endChallengePart?.SetActive(CurrentChallenge != null && (CurrentChallenge.CurrentState == ChallengeGPE.EState.SUCCEED || CurrentChallenge.CurrentState == ChallengeGPE.EState.FAILED));
        if (endChallengeSuccessGO != null)
            endChallengeSuccessGO?.SetActive(CurrentChallenge != null && CurrentChallenge.CurrentState == ChallengeGPE.EState.SUCCEED);
        if(endChallengeFailedGO != null)
            endChallengeFailedGO?.SetActive(CurrentChallenge != null && CurrentChallenge.CurrentState == ChallengeGPE.EState.FAILED);
        
        waitToRunPart?.SetActive(CurrentChallenge != null && CurrentChallenge.CurrentState == ChallengeGPE.EState.WAIT_TO_RUN);
        waitTimerPart?.SetActive(CurrentChallenge != null && CurrentChallenge.CurrentState == ChallengeGPE.EState.WAIT_TO_RUN && !CurrentChallenge.WaitForInputToLaunch);
        waitInputPart?.SetActive(CurrentChallenge != null && CurrentChallenge.CurrentState == ChallengeGPE.EState.WAIT_TO_RUN && CurrentChallenge.WaitForInputToLaunch);
        
        goPart?.SetActive(CurrentChallenge != null && CurrentChallenge.CurrentState == ChallengeGPE.EState.RUNNING);
        
        // Stopping coroutines and resetting both alphas to 1 cancels any fade still running from
        // the previous state.
        StopAllCoroutines();
        
        goCanvasGroup.alpha = 1f;
        endChallengeCanvasGroup.alpha = 1f;
        
        if (CurrentChallenge != null && CurrentChallenge.CurrentState == ChallengeGPE.EState.RUNNING) {
            // The go panel stays fully visible for goStayTime seconds, then fades over
            // goDecayTime; with the defaults of 2 and 0.5 it is gone 2.5 s after the start.
            StartCoroutine(TweakCanvasGroupAlphaOverTime(goCanvasGroup, goStayTime, goDecayTime));
        } else if (CurrentChallenge != null) {
            if(CurrentChallenge.CurrentState == ChallengeGPE.EState.SUCCEED || CurrentChallenge.CurrentState == ChallengeGPE.EState.FAILED)
                StartCoroutine(TweakCanvasGroupAlphaOverTime(endChallengeCanvasGroup, endChallengeStay, endChallengeDecay));
        }
        
        // Forces a layout rebuild so the toggled parts are laid out this frame.
        Canvas.ForceUpdateCanvases();
    }

    void Update() {
        if(CurrentChallenge == null) return;
        
        bool displayTimer = false;
        
        if (CurrentChallenge.CurrentState == ChallengeGPE.EState.WAIT_TO_RUN) {
            if (!CurrentChallenge.WaitForInputToLaunch)
                waitTimerText.text = string.Format(TIMER_FORMAT, CurrentChallenge.TimeBeforeLaunch);
        } else if (CurrentChallenge.CurrentState == ChallengeGPE.EState.RUNNING && CurrentChallenge.data.hasBeforeQuest) {
            if (CurrentChallenge.data.beforeQuest is TimerQuestContractData) {
                displayTimer = true;
                timerUI.UpdateTimerText(CurrentChallenge.ChallengeTimer);
            }
        }
        
        // The timer is hidden in every other state, including while waiting to launch.
        timerUI.gameObject.SetActive(displayTimer);
    }
    
    /// <summary>
    /// Mathf.Lerp clamps its factor, so the last step lands on alpha 0 even when elapsedTime
    /// overshoots decayTime: with decayTime 0.5 and a step reaching 0.6, the factor 1.2 becomes 1.
    /// </summary>
    IEnumerator TweakCanvasGroupAlphaOverTime(CanvasGroup canvasGroup, float stayTime, float decayTime) {
        yield return new WaitForSecondsRealtime(stayTime);
        float elapsedTime = 0;
        while (elapsedTime < decayTime) {
            elapsedTime += Time.unscaledDeltaTime;
            canvasGroup.alpha = Mathf.Lerp(1f, 0, elapsedTime / decayTime);
            yield return null;
        }
    }
}
