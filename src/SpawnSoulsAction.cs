/*
 * Spawns collectible pickups, souls by default, around the caller after an optional delay. Action
 * rolls one loot entry from chancesOfLoot and works out an amount, while ActionWithSpecificValue
 * skips the roll and uses the amount it is given. SpawnSouls splits the amount into pickups, each
 * capped by spawnValueLimit, and picks a money prefab from the LootManager for each one unless a
 * specific prefab is set. SpawnMoneyGPE places each pickup at a random offset, shifts it toward
 * the player past solid tiles, and ejects it with a random impulse.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class SpawnSoulsAction : GameAction
{
    /// <summary>
    /// One loot entry: chance is its share of the roll, and the amount is either a fixed HandleInt
    /// value or a random range shifted by a second HandleInt.
    /// </summary>
    [Serializable]
    public class ChanceToLootBadSoul
    {
        [Range(0f, 1f)] public float chance;

        public bool useRandom;

        /// <summary>
        /// X = Min, Y = Max
        /// </summary>
        public Vector2Int valueToDropRandom;

        public HandleInt valueToDropHandle = new HandleInt(0, "valueToDrop", typeof(SpawnSoulsAction));

        [FormerlySerializedAs("valueToDropHandle")]
        public HandleInt valueToDropHandleRandom = new HandleInt(0, "randomSoulToDrop", typeof(SpawnSoulsAction));
    }
    /// <summary>
    /// Chances are summed in list order; if they add up to less than 1, the remaining share of
    /// rolls drops nothing.
    /// </summary>
    public List<ChanceToLootBadSoul> chancesOfLoot = new List<ChanceToLootBadSoul>();

    /// <summary>
    /// Contextual value = 0
    /// </summary>
    [Collectible] public int soulType = CollectibleModule.SoulIndex;

    public bool useSpecificPrefab;
    public MagicAsset specificPrefab;
    /// <summary>
    /// Ranges, x as min and y as max, for the random spawn offset from the caller's position.
    /// </summary>
    public Vector2 offSetOnX = new Vector2(-1, 1);
    public Vector2 offSetOnY = new Vector2(1, 2.5f);

    public bool hasSpawnLimitValue = true;
    /// <summary>
    /// Largest value one pickup may carry; a value of 0 or less, or hasSpawnLimitValue set to
    /// false, removes the cap.
    /// </summary>
    public int spawnValueLimit = 1;


    public AnimationCurve impulseCurve;

    public bool useRandomDirection;
    public Vector2 impulseRandomDirectionX = new Vector2(-1, 1);
    public Vector2 impulseRandomDirectionY = new Vector2(1, 2.5f);

    public bool randomDirectionOnX = true;

    public Vector2 impulseDirection;
    public Vector2 impulseForce;

    public float impulseTime;
    public float freezeTime;

    public int priority = 1;

    [HideInInspector]
    public HandleInt bonusSoulDrop = new HandleInt(0, "BadSoulDropLuck", typeof(SpawnSoulsAction));

    [Space]
    public float timeDelay = 0;

    private float previousVariance;

    /// <summary>
    /// Skips the loot roll and spawns exactly newValue, after timeDelay unless it is 0.
    /// </summary>
    public void ActionWithSpecificValue(MonoBehaviour caller, int newValue)
    {
        if (timeDelay == 0)
        {
            SpawnSouls(newValue, caller);
        }
        else
        {
            MagicUtility.RunAfter(() =>
            {
                SpawnSouls(newValue, caller);
            }, timeDelay);
        }
    }

    public override void Action(MonoBehaviour actionCaller)
    {
        if (timeDelay == 0)
        {
            AddSouls(actionCaller);
        }
        else
        {
            MagicUtility.RunAfter(() =>
            {
                AddSouls(actionCaller);
            }, timeDelay);
        }
    }

    private void AddSouls(MonoBehaviour actionCaller)
    {
        System.Random rd = new System.Random();
        // Example: chances 0.5 and 0.3 give thresholds 0.5 and 0.8; a roll of 0.6 picks the second
        // entry, and a roll of 0.9 picks none.
        float roll = (float)rd.NextDouble();
        float currentChanceThreshold = 0;
        ChanceToLootBadSoul chosenChance = null;
        for (int i = 0; i < chancesOfLoot.Count; i++)
        {
            currentChanceThreshold += chancesOfLoot[i].chance;
            if (roll < currentChanceThreshold)
            {
                chosenChance = chancesOfLoot[i];
                break;
            }
        }

        // HandleInt values are read against the controller on the caller's root object.
        var magicCustomControllerRoot = actionCaller?.transform.root.GetComponent<MagicCustomController>();

        // A fixed entry whose value is 0 spawns nothing; a random entry goes on even if its range
        // could yield 0.
        if (chosenChance == null || (!chosenChance.useRandom && chosenChance.valueToDropHandle.GetValue(magicCustomControllerRoot) == 0)) 
            return;
        if (chosenChance.useRandom)
        {
            int min = chosenChance.valueToDropRandom.x + chosenChance.valueToDropHandleRandom.GetValue(magicCustomControllerRoot);
            // The +1 makes the exclusive upper bound of Next include y; example: range (2,4) with
            // a handle value of 1 gives Next(3,6), so 3 to 5.
            int max = chosenChance.valueToDropRandom.y + 1 + chosenChance.valueToDropHandleRandom.GetValue(magicCustomControllerRoot);
            int valueToDrop = rd.Next(min, max);
        
            if (soulType == CollectibleModule.SoulIndex)
            {
                valueToDrop += rd.Next(0, bonusSoulDrop.GetValue(magicCustomControllerRoot));
            }
            SpawnSouls(valueToDrop, actionCaller);

        }
        else
        {
            int valueToDrop = chosenChance.valueToDropHandle.GetValue(magicCustomControllerRoot);
            if (soulType == CollectibleModule.SoulIndex)
            {
                valueToDrop += rd.Next(0, bonusSoulDrop.GetValue(magicCustomControllerRoot));
            }
            SpawnSouls(valueToDrop, actionCaller);
        }
    }

    private void SpawnSouls(int amount, MonoBehaviour actionCaller)
    {
        int remainValueToDrop = amount;

        // Each pass spawns one pickup and subtracts the value that pickup actually carries, so the
        // loop ends once the whole amount is covered.
        while (remainValueToDrop > 0)
        {
            // Example: an amount of 7 with a limit of 3 asks for pieces of 3, 3 and then 1.
            int currentDropValue = hasSpawnLimitValue && spawnValueLimit > 0
                ? remainValueToDrop > spawnValueLimit ? spawnValueLimit : remainValueToDrop
                : remainValueToDrop;

            MagicAsset moneyToDrop = null;
            if (useSpecificPrefab == true)
            {
                moneyToDrop = specificPrefab;
            }
            else
            {
                MoneyManagerData.MoneyGPE moneyGPE = null;
                // A value of 1 always uses the single-unit prefab; for larger values the GPE for
                // that amount is used, and its own moneyValue replaces the requested value.
                if (currentDropValue != 1)
                {
                    moneyGPE = SingletonNoEdit<LootManager>.singleton.MoneyManager.GetGPEForAmount(currentDropValue);
                }

                // Without a matching GPE the piece falls back to the unit prefab worth 1, so more
                // passes are needed to cover the rest.
                if (currentDropValue == 1 || moneyGPE == null)
                {
                    currentDropValue = 1;
                    moneyToDrop = SingletonNoEdit<LootManager>.singleton.MoneyManager.data.uniqueMoneyPrefab;
                }
                else
                {
                    currentDropValue = moneyGPE.moneyValue;
                    moneyToDrop = moneyGPE.prefabToLoad;
                }
            }

            SpawnMoneyGPE(moneyToDrop, actionCaller);
            remainValueToDrop -= currentDropValue;
        }
    }

    private void SpawnMoneyGPE(MagicAsset moneyGPE, MonoBehaviour actionCaller)
    {
        var reference = Magic.Packages.MagicLoading.Runtime.Loading.PoolManager.InstantiateAtPos(moneyGPE, actionCaller.transform.position
            + new Vector3(UnityEngine.Random.Range(offSetOnX.x, offSetOnX.y), UnityEngine.Random.Range(offSetOnY.x, offSetOnY.y), 0), Quaternion.identity).Item1;

        MagicCustomController controller = reference.GetComponent<MagicCustomController>();

        if (controller != null
            && controller.TryGetSpecificBehavior(out EjectionManager behavior))
        {

            if (behavior.controller.TryGetSpecificBehavior(out PatternDetector patternDetector))
            {
                bool hasFound = false;
                // margin counts whole world units toward the player, whose side is taken from its
                // x position relative to the pickup.
                float margin = 0;
                float sign = Mathf.Sign(((MagicBehavior)PlayerSpawner.GetFirstPlayer()).transform.position.x - reference.transform.position.x + margin);

                while (!hasFound)
                {
                    Vector2 wsp = reference.transform.position + new Vector3(margin * sign, 0, 0);

                    // Leaving the room cancels the shift, so the pickup stays where it spawned;
                    // otherwise it moves one unit per solid tile until it reaches a free cell, and
                    // a free starting cell means no shift.
                    if (patternDetector.room.myRoom.IsOutOfRoom(wsp))
                    {
                        margin = 0;
                        hasFound = true;
                    }
                    else if (patternDetector.CheckCell(patternDetector.room.myRoom.WorldToCell(wsp), Magic.RoomEditor.TileType.TILE))
                    {
                        margin ++;
                    }
                    else
                    {
                        hasFound = true;
                    }
                }

                reference.transform.position = reference.transform.position + new Vector3(margin * sign, 0, 0);
            }

            int randomSign = 1;
            // Range(0, 2) on ints yields 0 or 1, which is mapped to -1 or 1, so the x direction is
            // flipped about half the time.
            if (randomDirectionOnX)
            {
                randomSign = UnityEngine.Random.Range(0, 2);
                if (randomSign == 0)
                {
                    randomSign = -1;
                }
            }

            float force = UnityEngine.Random.Range(impulseForce.x, impulseForce.y);
            // A force of exactly 0 skips the ejection and leaves the pickup where it was placed.
            if (force != 0)
            {
                Vector2 impulseDir = new Vector2(impulseDirection.x * randomSign, impulseDirection.y);
                if (useRandomDirection)
                {
                    impulseDir.x = randomSign * UnityEngine.Random.Range(impulseRandomDirectionX.x, impulseRandomDirectionX.y);
                    impulseDir.y = UnityEngine.Random.Range(impulseRandomDirectionY.x, impulseRandomDirectionY.y);
                }
                // The direction is normalized, so only force sets the strength of the push.
                behavior.basicEjection(impulseDir.normalized, force, impulseTime, impulseCurve, freezeTime, priority);
            }
        }
    }
}
