/*
 * Settings for the anima boost: the weighted loot table, roulette timing and animation name, and
 * the action lists run at each stage and when the player lacks anima.
 */
using Magic.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimaBoostData : GameData
{
    [Serializable]
    public class AnimaBoostReward
    {
        public string name;
        [Tooltip("Call on player")]
        public List<GameAction> rewardActions;
        [Tooltip("Call on anima boost")]
        public List<GameAction> feedbackActions;
        /// <summary>
        /// Written to the animator's RewardType float when this entry wins.
        /// </summary>
        public int indexAnim;
        /// <summary>
        /// Relative chance of this entry within the cumulative draw.
        /// </summary>
        public int weight = 1;
    }

    public List<AnimaBoostReward> possibleLoot;
    /// <summary>
    /// Upper bound of the loot draw. It is set by hand, separately from the entries' weights.
    /// </summary>
    public int totalWeight;
    public string RouletteAnimName = "Roulette";
    /// <summary>
    /// x and y are the shortest and longest roulette time in seconds.
    /// </summary>
    public Vector2 minMaxRouletteTime;
    public float delayBeforeStartRoulette = 1.0f;
    public List<GameAction> toDoWhenPressButton;
    public List<GameAction> toDoStartAnima;
    public UpdatableGameActionGroup updatableRouletteActions;
    public List<GameAction> toDoEndRoulette;
    public List<GameAction> NoEnoughtAnima;
}
