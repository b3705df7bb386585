/*
 * Animates experience being poured into the permanent level bar one level at a time, then lets the
 * player scroll the rewards gained and leave the death screen. Init resets the counters and starts
 * UpdateXpBar after a second. UpdateXpBar fills toward the current level's need and schedules
 * EndUpdateRewardBar, which records any level-up and then either loops back or sets Finished. A
 * needed XP of zero or less from PermanentUpgradesManager means no level is left to fill. Validate
 * and scrolling only act once Finished is set.
 */
using DarkAscension;
using Magic.Gameplay;
using Magic.Helpers;
using Magic.UI;
using Rewired;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopUpUI : UIModule
{
    private const int MoveCamActionId = RewiredActions.UIVertical;

    public DeathScreenUI deathScreen;

    public ProgressBarUI progressBar;
    public TMPro.TextMeshProUGUI progressBarText;
    public float autoScrollSpeed = 3f;
    public float scrollSpeed = 5f;
    public float rewardValidateWaitDuration = 0.5f;

    public Transform contentTransform;
    public GameObject contentPrefab;

    public ScrollRect scrollRect;

    public TMPro.TextMeshProUGUI levelText;
    public TMPro.TextMeshProUGUI levelUpText;
    [I2Term]
    public string levelTerm;

    public TMPro.TextMeshProUGUI xpLeftText;
    public GameObject inputHolder;

    public AnimationCurve barFillTransitionDuration;
    public Animator animator;

    public GameAction[] fillXPAction;
    public GameAction[] getRewardAction;
    public GameAction[] getBigRewardAction;
    public GameAction[] onLevelUp;

    /// <summary>
    /// Amount poured in by the animation. InitialXP is what the starting Level's bar already holds.
    /// </summary>
    public int TotalXpToGive { get; set; }

    public int InitialXP { get; set; }
    public int Level { get; set; }

    public bool Finished { get; private set; }

    private int xpLeftToGive;
    private int currentXpGiven;
    private int currentLevel;

    private float verticalScrollTarget;


    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        Init();
    }

    public void Init()
    {
        currentLevel = Level;
        levelText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(levelTerm), currentLevel + "");

        xpLeftToGive = TotalXpToGive;
        xpLeftText.text = xpLeftToGive.ToString();
        currentXpGiven = InitialXP;

        inputHolder.SetActive(false);

        Finished = false;

        UpdateProgressBarCounter(InitialXP, SingletonMagic<PermanentUpgradesManager>.singleton.GetLevelUpNeededXp(currentLevel));

        progressBar.InitProgressBar(SingletonMagic<PermanentUpgradesManager>.singleton.GetLevelUpNeededXp(currentLevel));
        progressBar.ApplyNewProgressRatio((float)InitialXP / SingletonMagic<PermanentUpgradesManager>.singleton.GetLevelUpNeededXp(currentLevel), true, true);

        // Clears reward entries left from an earlier display.
        foreach (Transform c in contentTransform)
        {
            Destroy(c.gameObject);
        }

        MagicUtility.RunAfter(() => UpdateXpBar(), 1f);
    }

    private void UpdateXpBar()
    {
        // Gives only what the current level still needs, capped by what is left. With 100 needed,
        // 30 given and 200 left, it gives 70, so given becomes 100 and left becomes 130. The cap
        // keeps currentXpGiven at or below the need, so resetting it to zero on level-up drops
        // nothing.
        int xpToGive = Mathf.Min(SingletonMagic<PermanentUpgradesManager>.singleton.GetLevelUpNeededXp(currentLevel) - currentXpGiven, xpLeftToGive);

        currentXpGiven += xpToGive;
        xpLeftToGive -= xpToGive;

        int neededToLevelUp = SingletonMagic<PermanentUpgradesManager>.singleton.GetLevelUpNeededXp(currentLevel);

        if (neededToLevelUp > 0)
        {
            UpdateProgressBarCounter(currentXpGiven, neededToLevelUp);

            xpLeftText.text = xpLeftToGive.ToString();
            levelText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(levelTerm), currentLevel + "");

            // Fill time scales with the fraction of the level filled in this step, run through the
            // curve. EndUpdateRewardBar still waits the full transitionDuration.
            float duration = barFillTransitionDuration.Evaluate((float)xpToGive / SingletonMagic<PermanentUpgradesManager>.singleton.GetLevelUpNeededXp(currentLevel)) * progressBar.transitionDuration;
            progressBar.ApplyNewProgressRatio((float)currentXpGiven / SingletonMagic<PermanentUpgradesManager>.singleton.GetLevelUpNeededXp(currentLevel), duration, true, false);
            MagicUtility.RunAfter(() => EndUpdateRewardBar(), progressBar.transitionDuration);
        }
        else
        {
            // With no level left to fill, the bar is shown full at once and the counters read
            // zero.
            UpdateProgressBarCounter(0, 0);
            xpLeftText.text = "0";
            levelText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(levelTerm), currentLevel + "");
            progressBar.ApplyNewProgressRatio(1f, 0f, true, true);
            MagicUtility.RunAfter(() => EndUpdateRewardBar(), progressBar.transitionDuration);
        }

        fillXPAction?.Execute(this);

        // A normalized position of zero targets the bottom of the scroll view, which Update eases
        // toward.
        verticalScrollTarget = 0f;
    }

    private void EndUpdateRewardBar()
    {
        int neededToLevelUp = SingletonMagic<PermanentUpgradesManager>.singleton.GetLevelUpNeededXp(currentLevel);

        // Levels up only when the bar is full. The counter then restarts at zero, and a
        // description slot is added for the new level.
        if (neededToLevelUp > 0 && currentXpGiven >= neededToLevelUp)
        {
            currentXpGiven = 0;
            currentLevel++;

            //Add reward description
            Instantiate(contentPrefab, contentTransform).GetComponent<LevelUpDescriptionSlotUI>().Init(SingletonMagic<PermanentUpgradesManager>.singleton.GetLevelUpgradeDescriptionTerm(currentLevel));

            levelUpText.text = currentLevel.ToString();

            animator.Play("Upgrade");

            // Levels below 10 fire the normal reward actions; level 10 and above fire the big
            // ones.
            if (currentLevel < 10)
                getRewardAction?.Execute(this);
            else
                getBigRewardAction?.Execute(this);

            onLevelUp?.Execute(this);
        }

        // When XP and a fillable level remain, the bar is emptied instantly after
        // rewardValidateWaitDuration and the next fill starts. This repeats until the XP runs out
        // or no level is left.
        if (xpLeftToGive > 0 && neededToLevelUp > 0)
        {
            MagicUtility.RunAfter(() =>
            {
                progressBar.ApplyNewProgressRatio(0f, true, true);
                UpdateXpBar();
            }, rewardValidateWaitDuration);
        }
        else
        {
            inputHolder.SetActive(true);
            Finished = true;
        }
    }

    private void UpdateProgressBarCounter(int value, int max)
    {
        // Pads value to the digit count of max. For example, value 7 and max 250 give format D3
        // and the text 007/250.
        string s = "D" + max.ToString().Length;

        progressBarText.SetText(string.Format("{0}/{1}", value.ToString(s), max));
    }

    public void MoveScrollView()
    {
        if (!Finished)
            return;

        float verticalInput = ReInput.players.Players[0].GetAxis(MoveCamActionId);

        // Dead zone: axis values under 0.3 in magnitude are ignored.
        if (Mathf.Abs(verticalInput) < 0.3f)
            return;

        // Dividing by the content height keeps the scroll rate in content units steady as the list
        // grows. Unscaled time makes it independent of Time.timeScale.
        verticalScrollTarget += verticalInput * Time.unscaledDeltaTime * (scrollSpeed / scrollRect.content.rect.height);

        verticalScrollTarget = Mathf.Clamp(verticalScrollTarget, 0f, 1f);
    }

    void Update()
    {
        // Validate closes the death screen and this popup only after the fill animation has
        // finished.
        if (ReInput.players.Players[0].GetButtonDown(DAInputHandler.DAInputTypeToRewiredActionId(DAInputTypes.Validate)))
        {
            if (Finished)
            {
                deathScreen.ExitDeathScreen();
                HideUI(false);
            }
        }

        MoveScrollView();

        if (scrollRect.verticalNormalizedPosition != verticalScrollTarget)
        {
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, verticalScrollTarget, Time.unscaledDeltaTime * autoScrollSpeed);
        }
    }
}
