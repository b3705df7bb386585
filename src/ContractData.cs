/*
 * Describes one contract as serialized game data: its category, visibility, weapon kind, reward,
 * localized description term, one quest per contract state and a list of actions to run on
 * purchase. GetQuestData picks the quest that matches a contract's current state, and
 * CreateContractInstance wraps this data in a runtime Contract. The nested Reward computes a price
 * from a base price and a list of discounts whose thresholds depend on quest progress. Its
 * subclasses decide what granting the reward does. GetDescription merges values supplied by the
 * reward into the translated description text.
 */
using System;
using System.Collections.Generic;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using I2.Loc;
using UnityEngine;
using System.Linq; 
using System.Text.RegularExpressions;
using Sirenix.OdinInspector;
using Sirenix.Serialization; 
using Magic; 

public class ContractData : SerializedGameData, IDatabaseSaved
{
    [SerializeField]
    private string guid;

    public string GetGuid()
    {
        return guid;
    }

    public void Reinit()
    {
        GetGuid();
    }

    #region Enum
    [Serializable]
    [Flags]
    public enum ECategory
    {
        /// <summary>
        /// Each category is a distinct bit, so one value can combine several, for example NPC |
        /// FOOD.
        /// </summary>
        NPC       = 1 << 0,
        WEAPONS   = 1 << 1,
        CURSES    = 1 << 2,
        FOOD      = 1 << 3,
        MISC      = 1 << 4
    }

    [Serializable]
    public enum EType
    {
        VISIBLE,
        HIDDEN
    }

    [Serializable]
    public enum WType
    {
        SCYTHE,
        SPELL,
        CAPE
    }

    #endregion

    #region Field
    // --- Common fields
    [SerializeField]
    protected ECategory category = ECategory.WEAPONS;
    [SerializeField]
    private EType type = EType.VISIBLE;
    [SerializeField]
    private WType weaponType = WType.SCYTHE;
    [SerializeField, OdinSerialize]
    private Reward reward;
    [I2Term]
    [SerializeField]
    private string descriptionText = "";
    [Space]
    [SerializeField]
    private QuestContractData hiddenQuest;
    [Space]
    [SerializeField]
    private QuestContractData lockedQuest;
    [Space]
    [SerializeField]
    private QuestContractData teasedQuest;
    [Space]
    [SerializeField]
    private QuestContractData contractQuest;
    [Space]
    [SerializeField]
	private List<BuyingContractAction> buyingActions = new List<BuyingContractAction>();
    #endregion
    #region Properties
    public ECategory Category { get { return category; } }
    public EType Type { get { return type; } }
    public WType WeaponType { get { return weaponType; } }
    public Reward ContractReward { get { return reward; } }
    public string DescriptionText { get { return descriptionText; } }
    public QuestContractData HiddenQuest { get { return hiddenQuest; } }
    public QuestContractData LockedQuest { get { return lockedQuest; } }
    public QuestContractData TeasedQuest { get { return teasedQuest; } }
    public QuestContractData ContractQuest { get { return contractQuest; } }

    public List<BuyingContractAction> BuyingActions { get { return buyingActions; } }
    #endregion

    #region Methods
    /// <summary>
    /// Each call builds a separate Contract around this shared data asset.
    /// </summary>
    public Contract CreateContractInstance()
    {
        return new Contract(this);
    }
    /// <summary>
    /// Get Quest Data according to the state
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public QuestContractData GetQuestData(Contract.EContractState state)
    {
        // HIDDEN, LOCKED, TEASED and UNLOCKED each map to their own quest field; any other state
        // yields null, so callers must handle a missing quest.
        switch (state)
        {
            case Contract.EContractState.HIDDEN:
                return hiddenQuest;
            case Contract.EContractState.LOCKED:
                return lockedQuest;                
            case Contract.EContractState.TEASED:
                return teasedQuest;                
            case Contract.EContractState.UNLOCKED:
                return contractQuest;
            default:
                return null;
        }
    }

    public void DoBuyingActions()
    {
        // Actions run in list order and null entries are skipped. An exception thrown by one
        // action is swallowed so that the following actions still run.
        if (buyingActions == null) return;

        for (int i = 0; i < buyingActions.Count; i++)
        {
            try
            {
                buyingActions[i]?.DoAction();
            }
            catch(Exception)
            {

            }
            
        }
    }

    public string GetDescription()
    {
        string description = LocalizationManager.GetTermTranslation(descriptionText);
        List<string> values = new List<string>();
        // Values come from the reward only when it has a specific description; otherwise the list
        // stays empty and the translation is returned as is.
        reward.FillDescriptionValues(ref values);
        // Counts braces that hold only digits or nothing, such as {0} or {}.
        int placeholderCount = Regex.Matches(description, "{\\d*}").Count;
        // Formatting happens only when there is at least one placeholder and at least one value,
        // and the values do not outnumber the placeholders. "Gain {0} for {1}" with two values is
        // formatted, while the same text with three values is returned untouched. If formatting
        // throws, the exception is logged and the raw translation is returned.
        if (placeholderCount > 0 && values.Count > 0 && placeholderCount >= values.Count)
        {
            try
            {
                description = string.Format(description, values.ToArray());
            }
            catch (Exception e)
            {
                MagicDebug.DebugLogException(e);
            }
        }
        return description;
    }
    #endregion
    #region Reward Logic
    [System.Serializable]
    public abstract class Reward
    {
        [SerializeField]
        [Collectible]
        private int currencyType;
        [SerializeField]
        private Sprite spriteToDisplay;
        [I2Term]
        [SerializeField]
        private string titleTerm;
        [SerializeField]
        private int baseRewardPrice = 100;
        [SerializeField]
        private List<Discount> discounts = new List<Discount>();
        #region Properties
        public int BaseRewardPrice { get { return baseRewardPrice; } }
        public int CurrencyType { get { return currencyType; } }
        public Sprite Sprite { get { return spriteToDisplay; } }
        public string TitleTerm { get { return titleTerm; } }
        public List<Discount> Discounts { get { return discounts; } }

        [SerializeField]
        bool hasSpecificDesc = false;

        public bool HasSpecificDesc => hasSpecificDesc;

        [SerializeField]
        private DABuyableItem buyableItemUnlocked;
        #endregion

        public abstract void AttributeReward();        

        public int GetMaxDiscountPrice()
        {
            // With no discounts the base price is returned unchanged.
            if (discounts.Count == 0)
            {
                return baseRewardPrice;
            }
            // Uses only the last discount's multiplier and truncates toward zero: a base of 100
            // with a final multiplier of 0.5 gives 50.
            return (int)(discounts[discounts.Count - 1].PriceMultiplicator * baseRewardPrice);
        }

        public int GetDiscountPrice(int currentValue, int maxValue)
        {
            // Every discount whose threshold is reached overwrites the price, so the last
            // qualifying one in list order wins. With base 100, limit 10 and discounts at 20%
            // (x0.5) and 50% (x0.25), the thresholds are 2 and 5, so a value of 6 gives 25, a
            // value of 3 gives 50, and a value of 1 keeps 100. Math.Round uses banker's rounding
            // here, so 12.5 becomes 12.
            int discountPrice = baseRewardPrice;
            //Discount should be sorted by ascending threshold value
            foreach (var discount in Discounts)
            {
                if (currentValue >= discount.GetThreshold(maxValue))
                {
                    discountPrice = (int)Math.Round(baseRewardPrice * discount.PriceMultiplicator, 0);
                }
            }
            return discountPrice;
        }

        [System.Serializable]
        public class Discount
        {
            [SerializeField]
            private bool percentageThreshold = true;
            [SerializeField]
            private int thresholdValue = 20;
            [SerializeField]
            private float priceMultiplicator = 0.5f;
            #region Properties
            public bool PercentageThreshold { get { return percentageThreshold; } }
            public float PriceMultiplicator { get { return priceMultiplicator; } }
            
            #endregion

            /// <summary>
            /// A percentage threshold scales with the given limit and truncates: 20 percent of a
            /// limit of 7 is 1.4, which gives 1. An absolute threshold ignores the limit.
            /// </summary>
            public int GetThreshold(int limitNumber)
            {
                if(percentageThreshold)
                {
                    return (int)((thresholdValue / 100.0f) * limitNumber);
                }
                else
                {
                    return thresholdValue;
                }
                
            }
        }

        /// <summary>
        /// Adds values only when a specific description is enabled, delegating to the unlocked
        /// buyable item; otherwise the list is left unchanged.
        /// </summary>
        public void FillDescriptionValues(ref List<string> values)
        {
            if (HasSpecificDesc)
                buyableItemUnlocked.FillValuesAsString(ref values);

        }
    }
        
    
    
    public class GenericEventReward : Reward
    {
        [SerializeField]
        [GenericGameRunEvent]
        private int genericEvent;

        public override void AttributeReward()
        {
            // Sends a GenericGameRunEvent for the configured event id; nothing is sent when no
            // GameRunManager singleton exists.
            SingletonNoEdit<GameRunManager>.singleton?.SendGameRunEvent(new GenericGameRunEvent(1, genericEvent));
        }
    }

    public class GlobalDataModifierReward : Reward
    {
        [SerializeField]
        List<GlobalDataModifier> globalModifiers = new List<GlobalDataModifier>();

        public override void AttributeReward()
        {
            // Registers every configured modifier with the global manager in list order.
            foreach(var gdm in globalModifiers)
            {
                SingletonMagic<GlobalDataModifierManager>.singleton.AddModifier(gdm);
            }
        }
    }

    #endregion

    #region Buying conditions

    [Serializable]
    public abstract class BuyingContractAction
    {
        public abstract void DoAction();
    }

    [Serializable]
    public class TempIncreaseWeaponOddsAction : BuyingContractAction
    {
        public Flag weaponFlag;   //Weapon don't spawn because there is not enough cursed weapons of xxx. So to counter this, when contract is bought, we can add the Flag in the Inventory

        public bool increaseWeaponOdds;
        public float increaseValue = 100000;
        public bool addToBEGift = true;
        
        [RandomListTags]
        public string weaponTag;
        [RandomListTags]
        public string weaponRarity; //For exemple, if you want to increase the odd for scythe mods to spawn with the flag

        /// <summary>
        /// The two options are independent: the odds can be raised, the flag added to the gift
        /// list, both, or neither.
        /// </summary>
        public override void DoAction()
        {
            if (increaseWeaponOdds)
                SingletonNoEdit<ContractorManager>.singleton.AddTemporaryWeaponOdds(weaponFlag, weaponTag, weaponRarity, increaseValue);
            if (addToBEGift)
                SingletonNoEdit<BeforeElevatorManager>.singleton.AddWeaponToGiftList(weaponFlag);
        }
    }

    #endregion
}
