/*
 * Pages through saved run statistics with the horizontal axis, starting on the most recent run.
 * Indices 0 to Count-1 show one run in statsPanel. Index Count is an extra page shown by
 * generalStatsPanel, which the Skill button jumps to directly. After a page change, stick input is
 * ignored until noInputTiming, counted in unscaled time, runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using I2.Loc;
using MD.AI;
using Magic.Administration;
using Magic.UI;
using Rewired;
using TMPro;
using TMPro.Examples;
using UnityEngine;

public class RunSummaryModuleUI : UIModule
{
	#region Variables

	#region Public
	public StatisticsPanelUI      statsPanel;
	public GeneralStatisticsPanelUI generalStatsPanel;
	public GameObject             leftArrow;
	public GameObject             rightArrow;

	public GameAction[] onOpenMenuActions; 
	public GameAction[] onCloseMenuActions; 
	public GameAction[] onSwitchPageActions;

	public float                  inputValueThreshold = 0.4f;
	public float                  timeWithNoInput     = 0.5f;
	#endregion Public

	#region Private
	private List<RunStatistics>   allRunStats;
	private float                 noInputTiming;
	private int                    currentRunStatIndex;
	#endregion Private

	#endregion Variables

	public override void DisplayUI(bool instant = true)
	{
		base.DisplayUI(instant);
		DAPauseManager.singleton.EnableMenuInputRule(true);
		InitUI();
		onOpenMenuActions?.Execute(this);
	}

	public override void HideUI(bool instant = true)
	{
		base.HideUI(instant);
		DAPauseManager.singleton.EnableMenuInputRule(false);
		
		onCloseMenuActions?.Execute(this);
	}

	public void InitUI()
	{
		// Creates empty statistics data when none exists, so statisticsData is not null when it is
		// read below.
		if (PersistentGameData.instance.allData.statisticsData == null)
		{
			PersistentGameData.instance.allData.statisticsData = new StatisticsData();
		}
		
		allRunStats = PersistentGameData.instance.allData.statisticsData.allRunStatistics;

		// With no runs the index keeps its current value; at 0 that equals Count, so the general
		// page is shown.
		if (allRunStats.Count > 0)
		{
			currentRunStatIndex = allRunStats.Count - 1;
		}

		UpdateCurrentRunStats();
	}

	public void Update()
	{
		if (IsCancelInputPressed())
		{
			HideUI(false);
			return;
		}

		float input = GetHorizontalInput();

		if (Mathf.Abs(input) >= inputValueThreshold && noInputTiming <= 0)
		{
			UpdatePanel(input > 0);
		}

		if (IsGeneralStatsInputPressed())
		{
			currentRunStatIndex = allRunStats.Count;
			UpdateCurrentRunStats();
			onSwitchPageActions?.Execute(this);
			return;
		}

		// Pet button press ends the frame early, which also skips the cooldown countdown below.
		if (IsPetInputPressed())
		{
			return;
		}

		if (noInputTiming > 0)
		{
			noInputTiming -= Time.unscaledDeltaTime;
		}
	}

	private void UpdatePanel(bool increase)
	{
		bool needRefresh = false;
		// Example with 3 runs: the index ranges over 0..3, where 3 is the general page. Right at 3
		// and left at 0 do nothing and leave the cooldown untouched.
		if (increase && currentRunStatIndex != -1 && currentRunStatIndex < allRunStats.Count)
		{
			needRefresh = true;
			currentRunStatIndex++;
		}
		else
		if ( !increase && currentRunStatIndex > 0)
		{
			needRefresh = true;
			currentRunStatIndex--;
		}

		if (needRefresh)
		{
			noInputTiming = timeWithNoInput;

			UpdateCurrentRunStats();
			onSwitchPageActions?.Execute(this);
		}
	}

	private void UpdateCurrentRunStats()
	{
		if (currentRunStatIndex == allRunStats.Count)
		{
			generalStatsPanel.Init();

			statsPanel.HideUI();
			generalStatsPanel.DisplayUI();
		}
		else
		{
			statsPanel.Init(allRunStats[currentRunStatIndex], PlayerSpawner.GetFirstPlayer().controller);

			statsPanel.DisplayUI();
			generalStatsPanel.HideUI();
		}

		// Left arrow shows unless on the first page; right arrow shows unless on the general page.
		leftArrow.SetActive(currentRunStatIndex > 0);
		rightArrow.SetActive(currentRunStatIndex < allRunStats.Count);
	}

	private bool IsCancelInputPressed()
	{
		return ReInput.players.GetPlayer(0).GetButtonDown(RewiredActions.Pause);
	}

	private float GetHorizontalInput()
	{
		return ReInput.players.GetPlayer(0).GetAxis(RewiredActions.Horizontal);
	}

	private bool IsPetInputPressed()
	{
		return ReInput.players.GetPlayer(0).GetButtonDown(RewiredActions.AttackMana);
	}

	private bool IsGeneralStatsInputPressed()
	{
		return ReInput.players.GetPlayer(0).GetButtonDown(RewiredActions.Skill);
	}
}
