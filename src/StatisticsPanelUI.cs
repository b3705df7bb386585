/*
 * Fills a run statistics panel from a RunStatistics object. Init writes the header texts, then
 * shows slots taken from pre-placed UI arrays: it hides every slot, queues them, and dequeues one
 * for each chunk, restroom or curse entry, so unused slots stay hidden. Weapons are shown by
 * position instead, and only when the controller has a melee fight component. RefreshScore and
 * CurrentRunStatistics rely on a prior Init with non-null statistics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;
using Magic.Helpers;
using Magic.UI;
using Magic.Gameplay;
using Magic.Managers;
using SD2;
using UnityEngine.AddressableAssets;
using Magic;

public class StatisticsPanelUI : UIModule
{
    public TextMeshProUGUI titleText;
    [I2Term]
    public string titleTerm;
    public Localize attemptStatus;
    [I2Term]
    public string succeedTerm;
    [I2Term]
    public string partialSucceedTerm;
    [I2Term]
    public string failedTerm;
    public TextMeshProUGUI attemptScore;
    public TextMeshProUGUI runTimeText;
    public TextMeshProUGUI runTimeMilliText;
    public TextMeshProUGUI DifficultyText;
    public StatisticsPanelElementUI[] availableChunkUI;
    public StatisticsPanelElementUI[] availableRestroomUI;
    public TextMeshProUGUI lifeText;
    public TextMeshProUGUI manaText;
    public TextMeshProUGUI soularyText;
    public TextMeshProUGUI prismiumText;
   

    public StatisticsPanelElementUI[] weapons;

    public StatisticsPanelElementUI[] redCurses;
    public StatisticsPanelElementUI[] blueCurses;
    public StatisticsPanelElementUI[] greenCurses;
    public StatisticsPanelElementUI[] badCurses;

    /// <summary>
    /// Pools of hidden slots, refilled from the inspector arrays at each Init; a dequeued slot is
    /// one that is shown.
    /// </summary>
    Queue<StatisticsPanelElementUI> chunkQueue = new Queue<StatisticsPanelElementUI>();
    Queue<StatisticsPanelElementUI> restroomQueue = new Queue<StatisticsPanelElementUI>();

    Queue<StatisticsPanelElementUI> redQueue = new Queue<StatisticsPanelElementUI>();
    Queue<StatisticsPanelElementUI> blueQueue = new Queue<StatisticsPanelElementUI>();
    Queue<StatisticsPanelElementUI> greenQueue = new Queue<StatisticsPanelElementUI>();
    Queue<StatisticsPanelElementUI> badQueue = new Queue<StatisticsPanelElementUI>();

    /// <summary>
    /// False until Init receives non-null statistics, and reset to false at the start of every
    /// Init.
    /// </summary>
    public bool CanBeDisplayed { get; private set; }
    public RunStatistics CurrentRunStatistics { get; private set; }

    /// <summary>
    /// A null statistics argument leaves CanBeDisplayed false and returns before any text or slot
    /// is touched, and CurrentRunStatistics keeps its earlier value.
    /// </summary>
    internal void Init(RunStatistics statistics, MagicCustomController controller)
    {
        CanBeDisplayed = false;

        if (statistics == null)
            return;

        CanBeDisplayed = true;
        CurrentRunStatistics = statistics;
        // The run number is padded to three digits by "D3" (run 7 becomes "007") and inserted into
        // the translated title term.
        titleText.SetText(string.Format(I2.Loc.LocalizationManager.GetTermTranslation(titleTerm), statistics.runNumber.ToString("D3")));
        attemptStatus.Term = GetAttemptStatus(statistics.runStatus);
        attemptScore.SetText(statistics.runScore.ToString());
        runTimeText.SetText(DA_GameRunManager.singleton.GetFormatedRunTimer(statistics.runTime));
        runTimeMilliText.SetText(DA_GameRunManager.singleton.GetFormatedRunTimerMillisecond(statistics.runTime));
        // Easy mode shows a localized label; otherwise the difficulty index is shown as a Roman
        // numeral, so index 4 shows "IV".
        string difficultyString = (statistics.easyMode ? LocalizationManager.GetTermTranslation(DifficultySystemManager.singleton.data.easyModeData.statisticsPanelEasy) : GetRomanNumeric(statistics.difficultyIndex));
        DifficultyText.SetText(difficultyString);
        // Life is rounded up, so 12.2 displays as 13.
        lifeText.SetText(Mathf.CeilToInt(statistics.life).ToString());
        manaText.SetText(statistics.mana.ToString());
        soularyText.SetText(statistics.soulary.ToString());
        prismiumText.SetText(statistics.prismium.ToString());

        PlayerMeleeFightComponent fightComponent = null;

        chunkQueue.Clear();
        foreach (StatisticsPanelElementUI chunk in availableChunkUI)
        {
            chunkQueue.Enqueue(chunk);
            chunk.gameObject.SetActive(false);
        }

        restroomQueue.Clear();
        foreach (StatisticsPanelElementUI restroom in availableRestroomUI)
        {
            restroomQueue.Enqueue(restroom);
            restroom.gameObject.SetActive(false);
        }

        // Entries with the category "Restroom" take a restroom slot and show their time; all
        // others take a chunk slot and the icon for their category. Each slot's sibling index is
        // set to the entry's position in chunksInfo. Dequeue on an empty Queue throws, so each
        // array needs at least as many slots as there are entries of its kind.
        for (int i = 0; i < statistics.chunksInfo.Count; i++)
        {
            StatisticsPanelElementUI element = null;

            if (statistics.chunksInfo[i].category == "Restroom")
            {
                element = restroomQueue.Dequeue();
                element.timerText.SetText(DA_GameRunManager.singleton.GetFormatedRunTimer(statistics.chunksInfo[i].time));
                element.timerMilliText.SetText(DA_GameRunManager.singleton.GetFormatedRunTimerMillisecond(statistics.chunksInfo[i].time));
            }
            else
            {
                element = chunkQueue.Dequeue();
                ChunkCategoryList.ChunkInfo info = SingletonSerializedScriptableObject<ChunkCategoryList>.Instance.GetChunk(statistics.chunksInfo[i].category);
                element.icon.sprite = info.icon;
            }

            element.transform.SetSiblingIndex(i);
            element.gameObject.SetActive(true);
        }

        if (controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out fightComponent))
        {
            for (int i = 0; i < statistics.weaponsInfo.Count; i++)
            {
                // Weapon entries beyond the number of weapon slots are skipped. An entry with a
                // null flag hides its slot's holder.
                if (weapons.Length > i)
                {
                    if (statistics.weaponsInfo[i].weaponFlag == null)
                    {
                        weapons[i].holder.SetActive(false);
                    }
                    else
                    {
                        FlagInGameDescription inGameDesc = fightComponent.GetAttackSetGroup(statistics.weaponsInfo[i].weaponFlag).inGameDescription;
                        weapons[i].icon.sprite = inGameDesc.inGameIcon;

                        weapons[i].holder.SetActive(true);
                        // A level of 2 with three markers turns on the first two markers and turns
                        // off the third.
                        for (int j = 0; j < weapons[i].levels.Length; j++)
                            weapons[i].levels[j].SetActive(j < statistics.weaponsInfo[i].level);

                        WeaponUpgradesList.WeaponInfo weaponInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(statistics.weaponsInfo[i].weaponFlag);
                        // All rarity markers are turned off, then the one at the rarity's enum
                        // value is turned on, so the rarity array must have an entry for each
                        // value used. Without weapon info, no marker is shown.
                        for (int j = 0; j < weapons[i].rarity.Length; j++)
                            weapons[i].rarity[j].SetActive(false);

                        if (weaponInfo != null)
                            weapons[i].rarity[(int)weaponInfo.rarity].SetActive(true);
                    }
                }
            }
        }

        // Each curse colour has its own pool, reset and hidden in the same way as the chunk pools.
        redQueue.Clear();
        for (int i = 0; i < redCurses.Length; i++)
        {
            redQueue.Enqueue(redCurses[i]);
            redCurses[i].gameObject.SetActive(false);
        }

        blueQueue.Clear();
        for (int i = 0; i < blueCurses.Length; i++)
        {
            blueQueue.Enqueue(blueCurses[i]);
            blueCurses[i].gameObject.SetActive(false);
        }

        greenQueue.Clear();
        for (int i = 0; i < greenCurses.Length; i++)
        {
            greenQueue.Enqueue(greenCurses[i]);
            greenCurses[i].gameObject.SetActive(false);
        }

        badQueue.Clear();
        for (int i = 0; i < badCurses.Length; i++)
        {
            badQueue.Enqueue(badCurses[i]);
            badCurses[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < statistics.cursesList.Count; i++)
        {
            (CursesList.CurseDescriptor descriptor, int branch) data = SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.GetDescriptorAndBranch(statistics.cursesList[i]);

            Queue <StatisticsPanelElementUI> queue = null;

            // Branch 0 is red, 1 blue, 2 green and -1 the bad pool; any other branch leaves the
            // queue null.
            switch (data.branch)
            {
                case 0:
                    queue = redQueue;
                    break;
                case 1:
                    queue = blueQueue;
                    break;
                case 2:
                    queue = greenQueue;
                    break;
                case -1:
                    queue = badQueue;
                    break;
            }

            StatisticsPanelElementUI curse = null;
            // With no matching pool, an error is logged only when a nullify curse is configured
            // and this ID is not its index; either way the entry is skipped.
            if (queue == null)
            {
                if (SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.nullifyCurse != null
                    && SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.nullifyCurse.CurseDescriptorIndex != statistics.cursesList[i])
                {
                    MagicDebug.DebugLogError("There is no curse for ID " + statistics.cursesList[i] + " ! Skipping it.");
                }
            }
            else if (queue.Count <= 0)
            {
                MagicDebug.DebugLogError(string.Format("There is not enough element in curse queue {0} for statistics pannel !", data.branch));
            }
            else
            {
                curse = queue.Dequeue();
            }

            if (curse == null)
                continue;

            // A missing descriptor passes a null icon reference, but the slot is still shown.
            curse.SetCurseIcon(data.descriptor != null ? data.descriptor.iconRef : null);
            curse.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reads runScore from the object stored by Init again, so score changes made to that object
    /// after Init become visible.
    /// </summary>
    public void RefreshScore()
    {
        attemptScore.SetText(CurrentRunStatistics.runScore.ToString());
    }

    /// <summary>
    /// Maps the status to its localization term; any status not listed gives "".
    /// </summary>
    private string GetAttemptStatus(RunStatistics.RunStatus runStatus)
    {
        switch (runStatus)
        {
            case RunStatistics.RunStatus.FAILED:
                return failedTerm;
            case RunStatistics.RunStatus.PARTIALSUCCEED:
                return partialSucceedTerm;
            case RunStatistics.RunStatus.SUCCEED:
                return succeedTerm;
        }
        return "";
    }

    /// <summary>
    /// Index 0 gives "...", 1 to 15 give their Roman numerals, and any other value, including
    /// negatives, gives "NoText".
    /// </summary>
    public static string GetRomanNumeric(int difficultyIndex)
    {
        switch (difficultyIndex)
        {
            case 0:
                return "...";
            case 1:
                return "I";
            case 2:
                return "II";
            case 3:
                return "III";
            case 4:
                return "IV";
            case 5:
                return "V";
            case 6:
                return "VI";
            case 7:
                return "VII";
            case 8:
                return "VIII";
            case 9:
                return "IX";
            case 10:
                return "X";
            case 11:
                return "XI";
            case 12:
                return "XII";
            case 13:
                return "XIII";
            case 14:
                return "XIV";
            case 15:
                return "XV";
        }
        return "NoText";
    }
}
