/*
 * Abstract quest progress: an integer counter compared by subclasses against the limit in its
 * QuestContractData. IncreaseQuestValue raises the counter and fires the finish listeners whenever
 * IsFullfilled holds. Enabled instances sit in a static list so CompleteAllQuestWithDataName can
 * force-complete them by data name. The data reference is saved as an ID and resolved after
 * loading.
 */
using I2.Loc;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Represent a mission, that can be fullfilled to gain enough rewards to unlock the contract
/// <para> - for example, first level is reaching difficulty 5 => QuestValue is current difficulty</para>
/// <para> - quest values are : currentValue => LimitValue</para>
/// </summary>
[Serializable]
public abstract class QuestContract : ISaveCallbackReceiver
{
    public abstract bool IsFullfilled { get; }
    public abstract QuestContract Copy();
    public abstract bool IsDataValid();
    // Events
	public delegate void OnQuestFinished(QuestContract quest);
    [NonSerialized]
    private OnQuestFinished onQuestFinishedListeners;

    
    [NonSerialized]
	private QuestContractData data;
	public QuestContractData Data => data;

    [SerializeField]
	protected int currentQuestValue = 0;
	public int CurrentQuestValue => currentQuestValue;

    /// <summary>
    /// OnEnable adds the instance and OnDisable removes one occurrence, so enabling twice leaves a
    /// duplicate entry.
    /// </summary>
    private static List<QuestContract> allInstances = new List<QuestContract>();
    private void OnCreated()
	{
        allInstances.Add(this);
    }

    private void OnDestroyed()
	{
        allInstances.Remove(this);
	}


    [SerializeField]
    private string save_data = "";

    /// <summary>
    /// data is not serialized. After loading it comes from save_data in OnAfterLoad.
    /// </summary>
    public QuestContract(QuestContractData data)
	{
		this.data = data;
	}

	public virtual void OnEnable()
	{
        OnCreated();
	}

	public virtual void OnDisable()
    {
        OnDestroyed();
    }

    public virtual void Reset()
    {
        currentQuestValue = 0;
    }

    public void RegisterOnFinishedListener(OnQuestFinished method, bool register = true)
	{
		MagicDelegate.RegisterDelegate(ref onQuestFinishedListeners, method, register);
	}

    public string GetCurrentDescription()
    {
        if (Data == null)
            return "";

        // The translated term receives the current value as {0} and the limit as {1}.
        return string.Format(LocalizationManager.GetTermTranslation(Data.QuestLocKey) , CurrentQuestValue, Data.LimitNumber);
    }

    
    /// <summary>
	/// Increase quest value, and check if finished too
	/// </summary>
	/// <param name="increaseValue"></param>
	protected void IncreaseQuestValue(int increaseValue)
	{
		// Adding in long avoids overflow, so MaxValue - 1 plus 5 clamps to MaxValue.
		currentQuestValue = (int)Math.Min((long)currentQuestValue + increaseValue, int.MaxValue);

        // Listeners fire on every increase while the quest is fulfilled, not only on the first
        // crossing. With limit 5, going to 5 and then to 6 dispatches twice.
        TryDispatchEndListeners();
	}

    protected void TryDispatchEndListeners()
    {
        if (IsFullfilled)
            DispatchEndListeners();
    }

	private void DispatchEndListeners()
	{
		// A throwing listener is logged, and listeners after it in the multicast delegate are not
		// invoked.
		try
		{
			onQuestFinishedListeners?.Invoke(this);
		}
		catch (Exception e)
		{
            MagicDebug.DebugLogError(e);
        }
	}

	#region Save/Load



    public void OnBeforeSave() {
        save_data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(QuestContractData), data);
    }

    public void OnAfterLoad() {
        data = (QuestContractData)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(QuestContractData), save_data);
    }
    #endregion
    public static void CompleteAllQuestWithDataName(string dataName) {
        // Iterating from the end keeps the index valid if a listener's work removes entries from
        // allInstances.
        for(int i = allInstances.Count - 1; i >= 0; i--) {
            if (allInstances[i] != null && allInstances[i].data != null && allInstances[i].data.name == dataName) {
                allInstances[i].CompleteQuest();
            }
        }
    }

    public void CompleteQuest() {
        // MaxValue fulfills the quest for any limit. A later IncreaseQuestValue keeps it at MaxValue.
        currentQuestValue = int.MaxValue;
        DispatchEndListeners();
    }
}
