/*
 * Wave data with an optional quest, plus actions run on every spawned enemy when that quest
 * finishes.
 */
using System.Collections.Generic;
using Magic.Helpers;
using Sirenix.Serialization;

public class DA_WavesData : WavesData
{
	public QuestContractData questData;

	public List<GameAction> eachEnemyActionsOnQuestDone = new List<GameAction>();
}
