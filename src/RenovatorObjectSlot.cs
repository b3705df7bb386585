/*
 * Shows, under visualFolder, a pooled visual that follows the renovator choices for one slot.
 * OnEnable subscribes to RenovatorManager.OnRenovatorChoiceChange and refreshes at once with spawn
 * blocking, and OnDisable unsubscribes and releases the visual. A refresh gives any forced
 * contract priority, then the first selected contract, and clears the slot only when
 * canBeUnselected is set.
 */
using UnityEngine;

public class RenovatorObjectSlot : MagicBehavior
{
    public RenovatorSlotData associatedSlotData;
    public Transform visualFolder;

    /// <summary>
    /// Index of the contract whose visual is shown, or -1 when nothing or a forced contract is
    /// shown, so the next selection always reloads.
    /// </summary>
    private int currentItemIndex = -1;

    private Magic.Packages.MagicLoading.Runtime.Loading.PooledObject previousVisualObject;

    public void OnEnable()
    {
	    SingletonNoEdit<RenovatorManager>.singleton.OnRenovatorChoiceChange += this.SomethingChange;
	    this.SomethingChange(true);
    }

    public void OnDisable()
    {
	    SingletonNoEdit<RenovatorManager>.singleton.OnRenovatorChoiceChange -= this.SomethingChange;
	    this.currentItemIndex = -1;
	    this.ReleasePreviousVisual();
    }

    /// <summary>
    /// Only the refresh from OnEnable passes true, holding spawning with a blocker until the load
    /// callback removes it.
    /// </summary>
    private void SomethingChange(bool blockSpawn = false)
    {
	    for (int i = 0; i < this.associatedSlotData.contracts.Count; i++)
	    {
		    if (SingletonNoEdit<RenovatorManager>.singleton.CheckIfForcedContract(this.associatedSlotData.contracts[i].data))
		    {
			    this.ReleasePreviousVisual();
			    SpawnBlockerManager.SpawnBlocker blocker = null;
			    if (blockSpawn)
			    {
				    blocker = SingletonMagic<SpawnBlockerManager>.singleton.AddSpawnerBlocker(this);
			    }
			    SingletonNoEdit<Magic.Packages.MagicLoading.Runtime.Loading.ResourceLoader>.singleton.LoadSingle(this.associatedSlotData.contracts[i].visualRef, blocking: true, () => this.OnPrefabLoad(this.associatedSlotData.contracts[i].visualRef, blocker));
			    this.currentItemIndex = -1;
			    return;
		    }
	    }
	    for (int i = 0; i < this.associatedSlotData.contracts.Count; i++)
	    {
		    var contract = SingletonNoEdit<RenovatorManager>.singleton.GetAssociatedContract(this.associatedSlotData.contracts[i].data);
		    // When a slot contract has no managed contract, the refresh stops here and the current
		    // visual stays.
		    if (contract == null)
		    {
			    return;
		    }
		    if (contract.IsSelected)
		    {
			    // Reloads only when the selection moved: index 1 still selected keeps its visual,
			    // while a switch to 0 releases it and loads the new one.
			    if (this.currentItemIndex != i || this.currentItemIndex == -1)
			    {
				    this.ReleasePreviousVisual();
				    SpawnBlockerManager.SpawnBlocker blocker = null;
				    if (blockSpawn)
				    {
					    blocker = SingletonMagic<SpawnBlockerManager>.singleton.AddSpawnerBlocker(this);
				    }
				    SingletonNoEdit<Magic.Packages.MagicLoading.Runtime.Loading.ResourceLoader>.singleton.LoadSingle(this.associatedSlotData.contracts[i].visualRef, blocking: true, () => this.OnPrefabLoad(this.associatedSlotData.contracts[i].visualRef, blocker));
				    this.currentItemIndex = i;
			    }
			    return;
		    }
	    }
	    if (this.associatedSlotData.canBeUnselected)
	    {
		    this.ReleasePreviousVisual();
		    this.currentItemIndex = -1;
	    }
    }

    /// <summary>
    /// Item2 of the pool result is kept as the object released on the next change or on disable.
    /// </summary>
    private void OnPrefabLoad(Magic.Packages.MagicLoading.Runtime.Loading.MagicAsset visualRef, SpawnBlockerManager.SpawnBlocker blocker)
    {
	    var spawnedVisual = Magic.Packages.MagicLoading.Runtime.Loading.PoolManager.Instantiate(visualRef, this.visualFolder);
	    this.previousVisualObject = spawnedVisual.Item2;
	    SingletonMagic<SpawnBlockerManager>.singleton.RemoveBlocker(blocker);
    }

    private void ReleasePreviousVisual()
    {
	    if (this.previousVisualObject == null)
	    {
		    return;
	    }
	    Magic.Packages.MagicLoading.Runtime.Loading.PoolManager.Release(this.previousVisualObject);
	    this.previousVisualObject = null;
    }

    protected override void LinkAllDependencies()
    {
    }
}
