/*
 * Shows the end-of-run screen, and it pays the run out before replaying it. DisplayUI waits 0.5 s,
 * then InitChallenges runs PreSave: PreSave sums the nonzero challenge values, grants them as XP,
 * pays each reward gauge in order while the remaining total covers it, resets player data and
 * saves. InitChallenges then spawns one pooled row per challenge. Update polls the animator:
 * reaching challengesState enters Challenges, and reaching idleState starts showing rows one at a
 * time. Each row's onDisplayEnd pours its points into the current gauge through
 * StartUpdateRewardBar, UpdateRewardBar and EndUpdateRewardBar, which chain through timed
 * callbacks until the rows run out or the player skips. The End state then handles continue, the
 * stats toggle and scrolling, and BackToLobby fades out, unloads and loads the lobby.
 */
using FMODUnity;
using I2.Loc;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Packages.MagicLoading.Runtime.Loading.Extensions;
using Magic.UI;
using Rewired;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Magic.Gameplay.GameRunEvents;
using Magic.Gameplay;
using Magic.Gameplay.GameRun;
using UnityEngine.Serialization;

public class DeathScreenUI : UIModule, ICustomDeepReferencer
{
    #region DEPENDENCY_SECTION
    /// <summary>
    /// Reports the two prefabs this screen instantiates at runtime: the challenge rows and the
    /// easy-mode confirm window.
    /// </summary>
    public List<MagicAsset> GetMagicAssetsDependencies()
    {
        return new List<MagicAsset>()
        {
            challengePrefab,
            easyModeDisplayPrefab
        };
    }

    /// <summary>
    /// No pooled-object dependencies are declared.
    /// </summary>
    public List<PooledObject> GetPooledObjectDependencies()
    {
        return null;
    }

    public UnityEngine.Object Holder
    {
        get { return this; }
    }

    #endregion DEPENDENCY_SECTION

    public Animator animator;
    public Localize[] titleText;
    [I2Term]
    public string failedTerm;
    [I2Term]
    public string succeedWarTerm;
    [I2Term]
    public string succeedTimeTerm;
    [I2Term]
    public string succeedLifeTerm;
    /// <summary>
    /// Animator state on layer 0 whose arrival moves GameOver to Challenges in Update; idleState is
    /// the state that starts the row display in UpdateChallengesState.
    /// </summary>
    public string challengesState = "DisplayChallenges";
    public string idleState = "Idle"; 
    public MagicAsset easyModeDisplayPrefab;

    public MagicAsset challengePrefab;
    public Transform challengesFolder;
    /// <summary>
    /// Rows whose index is above this shift the scroll target by one row height; with 3, the row at
    /// index 4 is the first to scroll.
    /// </summary>
    public int autoScrollChallengeAfterIndex = 3;
    public float scrollItemHeight = 120;
    public ScrollRect scrollRect;
    public Transform bottomSeparator;
    public CanvasGroup scroolBarCanvasGroup;
    public Animator scroolBarAnimator;
    public float autoScrollSpeed = 5f;
    public float scrollSpeed = 5f;
    public float rewardValidateWaitDuration = 0.1f;

    /// <summary>
    /// Set in InitChallenges; when true, the first confirm press in End opens the level-up popup
    /// instead of leaving.
    /// </summary>
    public bool NeedToOpenLevelUpPopUp { get; set; }
    public LevelUpPopUpUI levelUpUI;

    public ProgressBarUI progressBar;
    public TextMeshProUGUI progressBarCounter;
    public TextMeshProUGUI totalPointCounter;
    public TextMeshProUGUI totalRewardCounter;
    public TextMeshProUGUI rewardBonusCounter;
    public AnimationCurve barFillTransitionDuration;
    public Animator rewardValidateBarAnimator;
    public Animator rewardCounterPointAnimator;
    public GameObject rewardPointCounterFX;
    public Animator rewardCounterAnimator;
    public GameObject rewardCounterFX;
    public TextMeshProUGUI[] rewardText;

    
    public GameObject continueButton;
    public GameObject skipButton;

    public Animator statisticsPanelAnimator;
    public StatisticsPanelUI statsPanel;

    public GameAction[] displayChallengeAction, getRewardAction, scrollInputAction;
    [FormerlySerializedAs("inputAction")]
    public GameAction[] validateInputAction, openLevelUpAction;

    public MagicCustomController PlayerController { get; set; }

    public bool IsSpeeded { get; internal set; }

    /// <summary>
    /// Captured before PreSave pays rewards, as a percentage: 10 means gold is multiplied by 1.1.
    /// </summary>
    public float CurrentBonusGoldPercentage { get; private set; }

    private DeathScreenState state;
    /// <summary>
    /// Stays false while rows are still being shown. It gates the skip button (skip only works
    /// while it is false), all End input and MoveScrollView.
    /// </summary>
    private bool inputEnable;

    /// <summary>
    /// Normalized position that Update eases the ScrollRect toward; 1 is the top and 0 the bottom.
    /// </summary>
    private float verticalScrollTarget = 1;
    /// <summary>
    /// Lower clamp for manual scrolling, taken from wherever auto-scroll stopped; a skip resets it
    /// to 0.
    /// </summary>
    private float minVerticalScroll = 1;

    private enum DeathScreenState
    {
        GameOver,
        Challenges,
        End,
        LevelUp
    }

    private List<DeathScreenChallengeUI> instantiedChallenges = new List<DeathScreenChallengeUI>();
    /// <summary>
    /// Index of the row being shown; it reaches instantiedChallenges.Count once every row is done.
    /// </summary>
    private int currentChallengeDisplay;
    private bool beginChallengeDisplay;

    /// <summary>
    /// Index of the gauge being filled in the replay, as opposed to the gauges already paid in
    /// PreSave.
    /// </summary>
    private int currentRewardIndex;
    private GameRunManagerData.RewardGauge currentReward;
    private int currentRewardPoint;

    private int totalPoint;
    /// <summary>
    /// Points from the latest row not yet poured into a gauge; a nonzero value after a pour means
    /// the gauge overflowed.
    /// </summary>
    private int lastChallengePoint;

    /// <summary>
    /// Gold from the validated gauges, bonus included, shown in totalRewardCounter.
    /// </summary>
    private int totalReward;

    private bool statisticOpen;
    /// <summary>
    /// Cooldown, so a held stats button toggles the panel at most every 0.5 s.
    /// </summary>
    private float statisticbuttonTimer;

    private ConfirmWindow easyWindowPopup;

    /// <summary>
    /// Player level before PreSave grants the run's XP; it decides whether the level-up popup is
    /// needed.
    /// </summary>
    private int previousLevel;
    /// <summary>
    /// Returns the rows and any easy-mode popup to the pool.
    /// </summary>
    public void OnDisable()
    {
        if(instantiedChallenges != null)
        {
            for (int i = 0; i < instantiedChallenges.Count; i++)
            {
                if (instantiedChallenges[i] != null)
                {
                    // Rows leave challengesFolder and drop the handler before release, so a reused
                    // row cannot call OnChallengeDisplayEnd on this screen.
                    instantiedChallenges[i].transform.parent = null;
                    instantiedChallenges[i].onDisplayEnd -= OnChallengeDisplayEnd;
                    PoolManager.Release(instantiedChallenges[i].gameObject.GetComponent<PooledObject>());
                }
            }
        }

        if(easyWindowPopup != null)
        {
            PoolManager.Release(easyWindowPopup.gameObject.GetComponent<PooledObject>());
            easyWindowPopup = null;
        }
    }

    /// <summary>
    /// Resets the screen, but the real setup runs 0.5 s later; until then Update sits in GameOver
    /// with nothing to do.
    /// </summary>
    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        state = DeathScreenState.GameOver;
        inputEnable = false;
        continueButton.SetActive(false);

        (PauseManager.singleton as DAPauseManager).EnableMenuInputRule(true);
        statisticOpen = false;

        MagicUtility.RunAfter(() =>
        {
            InitChallenges();
            animator.SetTrigger("Open");
        }, 0.5f);
    }

    /// <summary>
    /// Drives the screen each frame: GameOver waits on the animator, Challenges and End poll input,
    /// and the scroll easing always runs.
    /// </summary>
    public void Update()
    {
        if(state == DeathScreenState.GameOver)
        {
            // currentRewardIndex is 0 here because InitChallenges reset it before the Open
            // trigger.
            if(animator.GetCurrentAnimatorStateInfo(0).IsName(challengesState))
            {
                state = DeathScreenState.Challenges;
                InitRewardJauge(currentRewardIndex);

                (PauseManager.singleton as DAPauseManager).EnableMenuInputRule(true);
            }
        }

        switch (state)
        {
            case DeathScreenState.Challenges:
                UpdateChallengesState();
                break;

            case DeathScreenState.End:
                UpdateEndState();
                break;

            case DeathScreenState.GameOver:
                break;

            case DeathScreenState.LevelUp:
                break;
        }

        // Unscaled time keeps the easing independent of Time.timeScale; at 60 fps with speed 5,
        // each frame closes about 8% of the remaining gap.
        if(verticalScrollTarget != scrollRect.verticalNormalizedPosition)
        {
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, verticalScrollTarget, Time.unscaledDeltaTime * autoScrollSpeed);
        }
    }

    /// <summary>
    /// The order matters: level and XP are read before PreSave grants XP, so the level-up popup
    /// animates from the old values. PreSave must also run before EndOfRunChallenges is cleared,
    /// since it sums those challenges.
    /// </summary>
    private void InitChallenges()
    {
        RunStatistics stats = DeathApPlayerData.Instance.GetRunStatistics(0);
        statsPanel.Init(stats, PlayerController);

        // These values are read before PreSave's GiveXp, so levelUpUI starts from the pre-run
        // level and XP.
        CurrentBonusGoldPercentage = SingletonMagic<PermanentUpgradesManager>.singleton.BonusGoldPercentage;
        int currentLevel = SingletonMagic<PermanentUpgradesManager>.singleton.currentLevel;
        int currentLevelXp = SingletonMagic<PermanentUpgradesManager>.singleton.GetCurrentXp();
        PreSave(stats);
        statsPanel.RefreshScore();
        beginChallengeDisplay = false;
        if (instantiedChallenges == null)
        {
            instantiedChallenges = new List<DeathScreenChallengeUI>();
        }
        instantiedChallenges.Clear();

        for (int i = 0; i < GameRunManager.singleton.EndOfRunChallenges.Count; i++)
        {
            // Zero-value challenges get no row, which matches PreSave skipping them in its total.
            if(GameRunManager.singleton.EndOfRunChallenges[i].TotalValue == 0)
            {
                continue;
            }
            
            // Item1 of the returned pair is the spawned object; its scale is forced to one on each
            // spawn.
            var instance = PoolManager.Instantiate(challengePrefab, challengesFolder);
            instance.Item1.transform.localScale = Vector3.one;
            DeathScreenChallengeUI instanciedChallenge = instance.Item1.GetComponent<DeathScreenChallengeUI>();
            // Only objects that carry DeathScreenChallengeUI are tracked and subscribed.
            if(instanciedChallenge)
            {
                instanciedChallenge.Init(GameRunManager.singleton.EndOfRunChallenges[i]);
                instanciedChallenge.DeathScreenMainUI = this;
                instanciedChallenge.onDisplayEnd += OnChallengeDisplayEnd;
                instantiedChallenges.Add(instanciedChallenge);
            }
            
        }

        // Keeps the separator below all the rows just added.
        bottomSeparator.transform.SetAsLastSibling();
        skipButton?.SetActive(true);
        currentChallengeDisplay = 0;
        currentRewardIndex = 0;
        totalPoint = 0;
        totalReward = 0;
        currentRewardPoint = 0;
        lastChallengePoint = 0;
        totalPointCounter.SetText(totalPoint.ToString());
        verticalScrollTarget = 1;
        totalRewardCounter.SetText(0.ToString());
        // Shows text such as "+10%"; the counter is hidden when the bonus is zero or below.
        rewardBonusCounter.SetText("+" + CurrentBonusGoldPercentage.ToString() + "%");
        if (CurrentBonusGoldPercentage <= 0f)
        {
            rewardBonusCounter.enabled = false;
        }
        else
        {
            rewardBonusCounter.enabled = true;
        }

        scroolBarCanvasGroup.alpha = 0;
        scroolBarCanvasGroup.gameObject.SetActive(false);

        // The XP to animate is the run score that PreSave just wrote.
        levelUpUI.TotalXpToGive = (int)statsPanel.CurrentRunStatistics.runScore;
        levelUpUI.Level = currentLevel;
        levelUpUI.InitialXP = currentLevelXp;
        // The popup is needed only if the old level still has a next-level XP entry and there is
        // XP to give; with 10 entries, previousLevel 10 skips it.
        if (previousLevel < SingletonMagic<PermanentUpgradesManager>.singleton.upgradeList.xptoGoToNextLevelList.Count && levelUpUI.TotalXpToGive > 0)
        {
            NeedToOpenLevelUpPopUp = true;
        }
        else
        {
            NeedToOpenLevelUpPopUp = false;
        }

        // Clearing after the rows are built means a second InitChallenges would find no
        // challenges.
        GameRunManager.singleton.EndOfRunChallenges.Clear();

        // Without run statistics, the stats panel stays hidden.
        if (stats != null)
        {
            statisticsPanelAnimator.gameObject.SetActive(true);
            statsPanel.DisplayUI(true);
        } else
        {
            statisticsPanelAnimator.gameObject.SetActive(false);
        }

        // A full or partial success picks its title by RunSucceedType, and any other type leaves
        // the titles as they are; a failure uses failedTerm.
        if (GameRunManager.singleton.HasSucceedRun || GameRunManager.singleton.HasSucceedPartialRun)
        {
            switch (DA_GameRunManager.singleton.RunSucceedType)
            {
                case DA_GameRunManager.ERunSucceedType.WarSucceed:
                    foreach (var item in titleText)
                    {
                        item.SetTerm(succeedWarTerm);
                    }

                    break;
                case DA_GameRunManager.ERunSucceedType.TimeSucceed:
                    foreach (var item in titleText)
                    {
                        item.SetTerm(succeedTimeTerm);
                    }
                    break;
                case DA_GameRunManager.ERunSucceedType.LifeSucceed:
                    foreach (var item in titleText)
                    {
                        item.SetTerm(succeedLifeTerm);
                    }
                    break;
                default:
                    break;
            }
        } 
        else
        {
            foreach (var item in titleText)
            {
                item.SetTerm(failedTerm);
            }
        }
    }

    /// <summary>
    /// Commits the run before any animation. Example: challenges of 300 and 150 with gauges of 200,
    /// 200 and 200 give 450 points. The first gauge is paid (250 left), the second is paid (50
    /// left), and the third stops the walk.
    /// </summary>
    private void PreSave(RunStatistics runStats)
    {
        float totalScore = 0;
        for (int i = 0; i < GameRunManager.singleton.EndOfRunChallenges.Count; i++)
        {
            if (GameRunManager.singleton.EndOfRunChallenges[i].TotalValue == 0)
            {
                continue;
            }
            totalScore += GameRunManager.singleton.EndOfRunChallenges[i].TotalValue;
            
        }

        if (runStats != null)
        {
            runStats.runScore = totalScore;
        }

        // The level is read before GiveXp so the popup check can compare against it.
        previousLevel = SingletonMagic<PermanentUpgradesManager>.singleton.GetCurrentLevel();
        // The XP is truncated to an int.
        SingletonMagic<PermanentUpgradesManager>.singleton.GiveXp((int)totalScore);

        for (int i = 0; i < GameRunManager.singleton.endOfRunData.EndRunRewardGauges.Count; i++)
        {
            if (totalScore >= GameRunManager.singleton.endOfRunData.EndRunRewardGauges[i].RequiredPoints)
            {
                totalScore -= GameRunManager.singleton.endOfRunData.EndRunRewardGauges[i].RequiredPoints;
                for (int j = 0; j < GameRunManager.singleton.endOfRunData.EndRunRewardGauges[i].Rewards.Count; j++)
                {
                    DeathApPlayerData.Instance.IncrementCollectibleCount(0, GameRunManager.singleton.endOfRunData.EndRunRewardGauges[i].Rewards[j].CollectibleType,
                        WithBonus(GameRunManager.singleton.endOfRunData.EndRunRewardGauges[i].Rewards[j]));
                }
            }
            else
            {
                // Gauges are paid strictly in order; the first one that cannot be covered ends the
                // walk, even if a later gauge is cheaper.
                break;
            }
        }
        (PlayerData.instance as DeathApPlayerData).SetCurrentLevel("");

        (PlayerData.instance as DeathApPlayerData).ResetAllPlayerData();
        // After the reset, the saved level is set to "Lobby" before writing the save.
        DeathApPlayerData.Instance.SetCurrentLevel("Lobby");

        SaveManager.SaveNormalSave();
    }

    /// <summary>
    /// An out-of-range index returns with nothing changed, so currentReward stays on the previous
    /// gauge. Otherwise the counter reads 0/required and the bar empties instantly.
    /// </summary>
    private void InitRewardJauge(int rewardIndex)
    {
        if(rewardIndex >= GameRunManager.singleton.endOfRunData.EndRunRewardGauges.Count)
        {
            return;
        }

        currentReward = GameRunManager.singleton.endOfRunData.EndRunRewardGauges[rewardIndex];
        UpdateProgressBarCounter(0, currentReward.RequiredPoints);
        progressBar.InitProgressBar(currentReward.RequiredPoints);
        progressBar.ApplyNewProgressRatio(0, true, true);

        foreach (TextMeshProUGUI valueTMP in rewardText)
        {
            // Only the first reward is displayed; -1 marks a gauge with no rewards and becomes
            // blank text.
            int value = currentReward.Rewards.Count > 0 ? currentReward.Rewards[0].CollectibleNumber : -1;
            if (currentReward.Rewards.Count > 0 && currentReward.Rewards[0].CollectibleType == CollectibleType.GOLD)
            {
                // 40 gold at +10% rounds to 44, matching WithBonus.
                value = Mathf.RoundToInt(value * (1 + CurrentBonusGoldPercentage / 100.0f));
            }
            valueTMP.SetText(value >= 0 ? value.ToString() : "");
        }
    }

    /// <summary>The reward's count; gold with the permanent upgrade's bonus: 40 at +10% gives 44.</summary>
    private int WithBonus(GameRunManagerData.CollectibleReward reward)
    {
        if (reward.CollectibleType == CollectibleType.GOLD)
        {
            return Mathf.RoundToInt(reward.CollectibleNumber * (1 + CurrentBonusGoldPercentage / 100.0f));
        }
        return reward.CollectibleNumber;
    }

    /// <summary>
    /// Pads the value to the digit count of max: with max 250 the format is "D3", so 7 shows as
    /// "007/250".
    /// </summary>
    private void UpdateProgressBarCounter(int value, int max)
    {
        string s = "D" + max.ToString().Length;
        progressBarCounter.SetText(string.Format("{0}/{1}", value.ToString(s), max));
    }

    /// <summary>
    /// Row completions are ignored once the state has left Challenges, for example after a skip.
    /// </summary>
    private void OnChallengeDisplayEnd()
    {
        if(state != DeathScreenState.Challenges)
        {
            return;
        }

        StartUpdateRewardBar();
    }

    /// <summary>
    /// Adds the finished row's value (truncated to int) to the total, pauses the game, and starts
    /// pouring the points into the current gauge.
    /// </summary>
    private void StartUpdateRewardBar()
    {
        lastChallengePoint = (int)instantiedChallenges[currentChallengeDisplay].AssociatedChallenge.TotalValue;
        totalPoint += lastChallengePoint;
        rewardCounterPointAnimator.SetFloat("Type", 0);
        rewardCounterPointAnimator.SetTrigger("Add");
        rewardPointCounterFX.SetActive(true);
        totalPointCounter.SetText(totalPoint.ToString());

        // The pause remains until BackToLobby calls ResumeGame.
        PauseManager.PauseGame();

        UpdateRewardBar();
    }

    /// <summary>
    /// Example: a 200-point gauge holding 150, with a 120-point row, gives available = min(50, 120)
    /// = 50. The gauge reaches 200/200 and 70 points carry over. The fill time is the curve
    /// evaluated at 50/200 = 0.25, times transitionDuration.
    /// </summary>
    private void UpdateRewardBar()
    {
        
        int available = Mathf.Min(currentReward.RequiredPoints - currentRewardPoint, lastChallengePoint);
        currentRewardPoint += available;
        lastChallengePoint -= available;
        UpdateProgressBarCounter(currentRewardPoint, currentReward.RequiredPoints);
        //animate bar fill
        float transition = barFillTransitionDuration.Evaluate((float)available / currentReward.RequiredPoints) * progressBar.transitionDuration;
        progressBar.ApplyNewProgressRatio((float)currentRewardPoint / currentReward.RequiredPoints, transition, true);

        // The callback waits the full transitionDuration, not the curve-scaled fill time.
        MagicUtility.RunAfter(() => {
            EndUpdateRewardBar();
        }, progressBar.transitionDuration);
    }

    /// <summary>
    /// Points left over mean the gauge was filled. In that case the reward is validated, the gauge
    /// advances, and after a short wait the remainder is poured into the next gauge. With nothing
    /// left over, or no gauge left to validate, the next challenge is shown instead.
    /// </summary>
    private void EndUpdateRewardBar(bool fakeReward = false)
    {
        // Ends the chain if the state has moved on, for example after a skip during a fill.
        if(state != DeathScreenState.Challenges)
        {
            return;
        }

        // Continuing the example, the 70 points left advance to gauge 1 and are poured there after
        // rewardValidateWaitDuration.
        if(lastChallengePoint != 0 && currentRewardIndex < GameRunManager.singleton.endOfRunData.EndRunRewardGauges.Count)
        {
            currentRewardIndex++;

            rewardValidateBarAnimator.Play("Validate");
            currentRewardPoint = 0;

            UpdateCurrentRewardCounter(fakeReward);

            if (getRewardAction != null)
            {
                getRewardAction.Execute(this);
            }

            // fakeReward lets the next fill run even after the state has left Challenges.
            MagicUtility.RunAfter(() => {
                if(state == DeathScreenState.Challenges || fakeReward)
                {
                    InitRewardJauge(currentRewardIndex);
                    UpdateRewardBar();
                }
            }, rewardValidateWaitDuration);
        } else
        {
            RelaunchChallengeDisplay();
        }

        
    }

    /// <summary>
    /// Adds the gauge's gold, with the bonus, to the running total.
    /// </summary>
    private void UpdateCurrentRewardCounter(bool fakeReward = false)
    {
        // currentReward is null when no gauge has been initialised, for example when the run has
        // no gauges.
        if(currentReward == null)
        {
            return;
        }
        rewardCounterFX.SetActive(true);
        rewardCounterAnimator.SetFloat("Type", 1);
        rewardCounterAnimator.SetTrigger("Add");
        // A fake reward plays only the effects. Non-gold rewards never enter this total, although
        // PreSave grants them.
        if (!fakeReward)
        {
            for (int i = 0; i < currentReward.Rewards.Count; i++)
            {
                if (currentReward.Rewards[i].CollectibleType == CollectibleType.GOLD)
                {
                    totalReward += WithBonus(currentReward.Rewards[i]);
                }
            }

            totalRewardCounter.SetText(totalReward.ToString());
        }
            
        
    }

    /// <summary>
    /// With no rows, RelaunchChallengeDisplay moves index 0 to 1, which is not below Count 0, so it
    /// goes straight to the end path.
    /// </summary>
    private void LaunchChallengeDisplay()
    {
        beginChallengeDisplay = true;
        if (instantiedChallenges.Count == 0)
            RelaunchChallengeDisplay();
        else
        {
            instantiedChallenges[currentChallengeDisplay].Display();
            for (int i = 0; i < displayChallengeAction.Length; i++)
            {
                displayChallengeAction[i].Action(this);
            }
        }
    }

    /// <summary>
    /// Moves to the next row and scrolls when its index is past autoScrollChallengeAfterIndex.
    /// After the last row, it ends the replay directly or through the easy-mode popup.
    /// </summary>
    private void RelaunchChallengeDisplay()
    {
        currentChallengeDisplay++;
        if (currentChallengeDisplay < instantiedChallenges.Count)
        {
            if (currentChallengeDisplay > autoScrollChallengeAfterIndex)
            {
                FocusScrollBarOnChallenge(instantiedChallenges[currentChallengeDisplay]);
            }

            instantiedChallenges[currentChallengeDisplay].Display();
            for (int i = 0; i < displayChallengeAction.Length; i++)
            {
                displayChallengeAction[i].Action(this);
            }
        }
        else
        {
            // When the popup is shown, EnableContinueAndInput waits for OnEasyModeConfirm or
            // OnEasyModeCancel.
            if (SingletonNoEdit<DifficultySystemManager>.singleton.easyModeSave.shouldShowAdvice)
            {
                easyWindowPopup = Magic.UI.ConfirmWindow.InstantiateConfirmWindow(easyModeDisplayPrefab, null, default(ConfirmWindow.ConfirmWindowType), OnEasyModeConfirm, OnEasyModeCancel);
                easyWindowPopup.DisplayUI(false);
            } else
            {
                EnableContinueAndInput();
            }

            // While the popup is open, continue and input are already on, but the state stays
            // Challenges until a popup callback runs EnableContinueAndInput, so End input waits
            // for the answer.
            minVerticalScroll = verticalScrollTarget;

            continueButton.SetActive(true);
            inputEnable = true;
            scroolBarCanvasGroup.gameObject.SetActive(true);
            statisticsPanelAnimator.SetTrigger("Appear");
            Magic.Helpers.MagicAnimation.CrossFadeAlphaCanvasGroup(this, scroolBarCanvasGroup, 1, 0.5f, true);
        }
    }

    /// <summary>
    /// Shows all remaining rows at once and recomputes points and rewards from the saved run score
    /// with the same gauge walk PreSave uses, gold with the bonus as PreSave pays it.
    /// </summary>
    private void SkipChallengeDisplay()
    {
        // The row in progress and every later row appear instantly.
        for (int i = currentChallengeDisplay; i < instantiedChallenges.Count; i++)
        {

            instantiedChallenges[i].InstantDisplay();
        }

        // runScore holds the total PreSave wrote, so the replay matches what was paid.
        float points = statsPanel.CurrentRunStatistics.runScore;
        totalPoint = (int)points;
        totalPointCounter.SetText(totalPoint.ToString());

        int rewardsTotal = 0;
        currentRewardIndex = 0;
        // With 450 points and three 200-point gauges, this ends with currentRewardIndex 2 and 50
        // points left.
        for (int i = 0; i < GameRunManager.singleton.endOfRunData.EndRunRewardGauges.Count; i++)
        {
            if (points >= GameRunManager.singleton.endOfRunData.EndRunRewardGauges[i].RequiredPoints)
            {
                points -= GameRunManager.singleton.endOfRunData.EndRunRewardGauges[i].RequiredPoints;
                for (int j = 0; j < GameRunManager.singleton.endOfRunData.EndRunRewardGauges[i].Rewards.Count; j++)
                {
                    rewardsTotal += WithBonus(GameRunManager.singleton.endOfRunData.EndRunRewardGauges[i].Rewards[j]);
                }
            }
            else
            {
                break;
            }
            // The break skips this increment, so the index counts only paid gauges.
            currentRewardIndex++;
        }

        // The gold the animation had not yet counted: a total of 88 with 44 already counted gives
        // 44.
        float difference = rewardsTotal - totalReward;
        totalReward = rewardsTotal;
        totalRewardCounter.SetText(totalReward.ToString());

        currentRewardPoint = 0;
        // The leftover, here 50, is poured into the next gauge below. The EndUpdateRewardBar
        // queued by that fill finds the state is End and stops.
        lastChallengePoint = (int)points;
        // Validation effects play only when gauges paid gold that was not yet shown.
        if (totalReward != 0 && difference != 0)
        {
            rewardValidateBarAnimator.Play("Validate");
            currentRewardPoint = 0;
            rewardCounterFX.SetActive(true);
            rewardCounterAnimator.SetFloat("Type", 1);
            rewardCounterAnimator.SetTrigger("Add");

            if (getRewardAction != null)
            {
                getRewardAction.Execute(this);
            }

            InitRewardJauge(currentRewardIndex);
            UpdateRewardBar();
            // The first reward text is overwritten with the gold just added.
            rewardText[0].SetText(difference.ToString());
        }

        EnableContinueAndInput();

        // Rows were revealed without auto-scroll, so the whole list is opened to manual scrolling.
        minVerticalScroll = 0;
        
    }

    /// <summary>
    /// The final step into End; it is reached from a skip, a popup callback or the last row without
    /// a popup.
    /// </summary>
    private void EnableContinueAndInput()
    {
        // Manual scrolling cannot go below the point auto-scroll reached.
        minVerticalScroll = verticalScrollTarget;

        continueButton.SetActive(true);
        inputEnable = true;
        scroolBarCanvasGroup.gameObject.SetActive(true);
        statisticsPanelAnimator.SetTrigger("Appear");
        skipButton?.SetActive(false);
        Magic.Helpers.MagicAnimation.CrossFadeAlphaCanvasGroup(this, scroolBarCanvasGroup, 1, 0.5f, true);

        state = DeathScreenState.End;
    }

    /// <summary>
    /// Both popup answers call SetShowAdvice; only Confirm also calls ChooseDifficulty(null, true).
    /// </summary>
    private void OnEasyModeConfirm()
    {
        SingletonNoEdit<DifficultySystemManager>.singleton.SetShowAdvice();
        
        SingletonNoEdit<DifficultySystemManager>.singleton.ChooseDifficulty(null, true);

        EnableContinueAndInput();
    }

    private void OnEasyModeCancel()
    {
        SingletonNoEdit<DifficultySystemManager>.singleton.SetShowAdvice();
        EnableContinueAndInput();
    }

    /// <summary>
    /// Moves the target down one row as a fraction of the scrollable range: content 1000 px with a
    /// 600 px viewport and 120 px rows gives 0.3 per row. The challenge parameter is not read.
    /// </summary>
    private void FocusScrollBarOnChallenge(DeathScreenChallengeUI challenge)
    {
        verticalScrollTarget -= scrollItemHeight / (scrollRect.content.rect.height - scrollRect.viewport.rect.height);
        verticalScrollTarget = Mathf.Clamp(verticalScrollTarget, 0f, 1f);
    }

    /// <summary>
    /// Starts the rows once the animator is idle. While rows remain and input is still off,
    /// MenuButton2 on Rewired player 0 skips the rest.
    /// </summary>
    private void UpdateChallengesState()
    {
        if (!beginChallengeDisplay)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(idleState))
            {
                LaunchChallengeDisplay();
            }
        }
        if (!inputEnable && beginChallengeDisplay && currentChallengeDisplay < instantiedChallenges.Count)
        {
            Rewired.Player rewiredPlayer = ReInput.players.Players[0];
            if (rewiredPlayer.GetButtonDown(DAInputHandler.DAInputTypeToRewiredActionId(DAInput.MenuButton2)))
            {
                SkipChallengeDisplay();
                return;
            }
        }
    }

    private bool inScroll;
    /// <summary>
    /// Checks input in priority order: confirm (when stats and level-up are closed), then the stats
    /// toggle, then vertical scrolling.
    /// </summary>
    private void UpdateEndState()
    {
        if(inputEnable)
        {
            if(statisticbuttonTimer > 0)
            {
                statisticbuttonTimer -= Time.unscaledDeltaTime;
            }

            if (ReInput.players.Players[0].GetButtonDown(DAInputHandler.DAInputTypeToRewiredActionId(DAInput.MenuButton1)) && !statisticOpen && !levelUpUI.IsDisplay)
            {
                if (NeedToOpenLevelUpPopUp)
                {
                    levelUpUI.DisplayUI(false);
                    // Update does nothing in LevelUp, so this screen stops reading input from here
                    // on.
                    state = DeathScreenState.LevelUp;
                    openLevelUpAction?.Execute(this);
                    return;
                }
                else
                    ExitDeathScreen();
            }
            else
            {
                // GetButton fires while held, so the 0.5 s timer is what prevents the panel
                // flickering open and shut.
                if (statsPanel.CanBeDisplayed && ReInput.players.Players[0].GetButton(RewiredActions.UIYmenu) && statisticbuttonTimer <= 0)
                {
                    statisticOpen = !statisticOpen;
                    statisticsPanelAnimator.SetBool("Open", statisticOpen);
                    statisticbuttonTimer = 0.5f;
                }
                else
                {
                    if (!statisticOpen)
                    {
                        float verticalInput = ReInput.players.Players[0].GetAxis(RewiredActions.UIVertical);
                        // Axis values within ±0.3 count as no scroll, and the first such frame
                        // after scrolling resets the arrows.
                        if (Mathf.Abs(verticalInput) > 0.3f)
                        {
                            MoveScrollView(verticalInput);
                            inScroll = true;
                        }
                        else
                        {
                            if (inScroll)
                            {
                                ReleaseScrollButton();
                                inScroll = false;
                            }
                        }
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Turns off input and the menu input rule before leaving.
    /// </summary>
    public void ExitDeathScreen()
    {
        inputEnable = false;
        (PauseManager.singleton as DAPauseManager).EnableMenuInputRule(false);
        BackToLobby(0);
    }

    /// <summary>
    /// With the default speed of 5 and content 1000 px tall, full tilt moves 0.005 of the range per
    /// second.
    /// </summary>
    public void MoveScrollView(float direction)
    {
        if (!inputEnable)
        {
            return;
        }

        verticalScrollTarget += direction * Time.unscaledDeltaTime * (scrollSpeed / scrollRect.content.rect.height);
        // The clamp stops below-range scrolling at minVerticalScroll and caps it at the top.
        verticalScrollTarget = Mathf.Clamp(verticalScrollTarget, minVerticalScroll, 1);

        if(direction > 0)
        {
            scroolBarAnimator.SetBool("Up", true);
            scroolBarAnimator.SetBool("Down", false);
        }

        if(direction < 0)
        {
            scroolBarAnimator.SetBool("Up", false);
            scroolBarAnimator.SetBool("Down", true);
        }

        // inScroll is set only after this call, so the scroll actions fire on the first frame of
        // each scroll gesture.
        if (!inScroll)
        {
            for (int i = 0; i < scrollInputAction.Length; i++)
            {
                scrollInputAction[i].Action(this);
            }
        }
    }

    public void ReleaseScrollButton()
    {
        scroolBarAnimator.SetBool("Up", false);
        scroolBarAnimator.SetBool("Down", false);
    }

    /// <summary>
    /// Runs the validate actions, lifts the pause from the reward replay, resets the run and
    /// upgrade values, then fades out before LobbyFadeOutDone.
    /// </summary>
    public void BackToLobby(int playerIndex)
    {
        validateInputAction?.Execute(this);
        PauseManager.ResumeGame();
        GameRunManager.singleton.ReinitToInactive();
        SingletonMagic<PermanentUpgradesManager>.singleton.ResetValues();
        FadeTransitionManager.singleton.DoFadeOut(0, () => { LobbyFadeOutDone(); }, SingletonScriptableObject<UIParams>.Instance.defaultFadeDurationTransition);
    }

    /// <summary>
    /// Shows the loading screen if there is one, returns this screen to the pool, resets player
    /// data, unloads everything, and loads the lobby only in the unload callback.
    /// </summary>
    private void LobbyFadeOutDone()
    {
        if (LoadingScreen.singleton)
        {
            LoadingScreen.singleton.Show(0);
        }

        PoolManager.Release(GetComponent<PooledObject>());

        (PlayerData.instance as DeathApPlayerData).SetCurrentLevel("");

        (PlayerData.instance as DeathApPlayerData).ResetAllPlayerData();

        LoadScheduler.UnloadAll(() =>
        {
            EffectiveLoadLobby();
        });

        EventManager.SendMessage(LevelData.LEVEL_EXIT);
    }

    private void EffectiveLoadLobby()
    {
        DALevelManager.Instance.LoadLobby();
    }
}
