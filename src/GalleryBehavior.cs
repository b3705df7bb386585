/*
 * Shows a gallery of shards drifting upward, one per contract in shardByContracts plus an
 * always-shown baseContract set, tinted by unlock state. Display runs 2 seconds after enable and
 * again whenever the colliding input reports a new contact. It first gives every contract shard a
 * hidden item and the locked look, depth and scale. It then gives base shards their normal depth
 * and scale with either their category colours or the unlocked-but-unused colours. Finally it
 * reveals and recolours the shard of each contract in the BUYED state. Update moves every shard up
 * at its own speed and wraps it back to initPos height once it passes maxPos.
 */
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

public class GalleryBehavior : MagicBehavior
{
	[System.Serializable]
	public class ShardsByContract
	{
		/// <summary>
		/// Label built by dropping the first 8 characters of the contract name, or else the first 5
		/// of the worker quest name, or "Empty" when neither is set.
		/// </summary>
		public string InspectorName => (contract == null) ? ((WorkerQuest == null) ? "Empty" : WorkerQuest.name.Substring(5)) : contract.name.Substring(8);

		/// <summary>
		/// Upward speed in units per second, re-rolled from shardspeed on each Display.
		/// </summary>
		public float Speed { get; set; }

		public ContractData contract;

		public QuestContractData WorkerQuest;

		public GameObject shard;

		public Transform rootTransform;

		[HideInInspector]
		public Animator animator;

		public Category category = Category.WeaponSpecial;

		public SpriteRenderer itemRenderer;

		public SpriteRenderer cageRenderer;

		public MeshRenderer outsideHalo;
	}

	public enum Category
	{
		WeaponScythe,
		WeaponSpecial,
		WeaponMana,
		Food
	}

	[System.Serializable]
	public class ColorByCategorie
	{
		public Category category;

		[ColorUsage(true, false)]
		public Color colorWeapon;

		[ColorUsage(true, false)]
		public Color colorCage;

		[ColorUsage(true, true)]
		public Color colorHalo;
	}

	public List<ShardsByContract> shardByContracts = new List<ShardsByContract>();

	public List<ShardsByContract> baseContract = new List<ShardsByContract>();

	[Space]
	public List<ColorByCategorie> colorByCategorie = new List<ColorByCategorie>();

	public ColorByCategorie colorUnlockedButUnusued;

	public ColorByCategorie colorLocked;

	/// <summary>
	/// Vector2 ranges here hold the minimum in x and the maximum in y for Random.Range.
	/// </summary>
	public Vector2 randomZ;

	public Vector2 randomScale;

	[ColorUsage(true, false)]
	public Color lockedItemColor;

	public Vector2 randomZLockedItem;

	public Vector2 randomScaleLockedItem;

	public CollidingEnumerator input;

	public Vector2 shardspeed;

	public Transform initPos;

	public Transform maxPos;

	protected override void LinkAllDependencies()
	{
		if (input == null)
		{
			input = controller.GetComponentInChildren<CollidingEnumerator>();
		}
	}

	public void OnEnable()
	{
		MagicUtility.RunAfter(Display, 2f);
		input.StartCollidingEvent += Near;
	}

	public void OnDisable()
	{
		input.StartCollidingEvent -= Near;
	}

	protected void Near(GameObject obj, Collider2D col)
	{
		Display();
	}

	private void Display()
	{
		Vector3 position;
		for (int i = 0; i < shardByContracts.Count; i++)
		{
			// Each contract shard's item sprite is hidden on every Display and only shown again
			// below for bought contracts.
			shardByContracts[i].itemRenderer.gameObject.SetActive(value: false);
			position = shardByContracts[i].rootTransform.position;
			position.z = UnityEngine.Random.Range(randomZLockedItem.x, randomZLockedItem.y);
			shardByContracts[i].rootTransform.position = position;
			shardByContracts[i].rootTransform.localScale = Vector3.one * UnityEngine.Random.Range(randomScaleLockedItem.x, randomScaleLockedItem.y);
			SetColorForItem(shardByContracts[i], colorLocked);
			shardByContracts[i].Speed = UnityEngine.Random.Range(shardspeed.x, shardspeed.y);
		}
		for (int j = 0; j < baseContract.Count; j++)
		{
			position = baseContract[j].rootTransform.position;
			position.z = UnityEngine.Random.Range(randomZ.x, randomZ.y);
			baseContract[j].rootTransform.position = position;
			baseContract[j].rootTransform.localScale = Vector3.one * UnityEngine.Random.Range(randomScale.x, randomScale.y);
			baseContract[j].Speed = UnityEngine.Random.Range(shardspeed.x, shardspeed.y);
			// A shard whose worker quest is still locked gets the unlocked-but-unused colours
			// instead of its category colours.
			if (IsUsed(baseContract[j]))
			{
				SetColorForItem(baseContract[j], GetColorItem(baseContract[j].category));
			}
			else
			{
				SetColorForItem(baseContract[j], colorUnlockedButUnusued);
			}
		}
		foreach (Contract contract in ContractorManager.singleton.Contracts)
		{
			if (contract.ContractState == Contract.EContractState.BUYED)
			{
				// Contracts that have no matching shard return -1 and are skipped.
				int indexFromData = GetIndexFromData(contract.Data);
				if (indexFromData >= 0)
				{
					shardByContracts[indexFromData].itemRenderer.gameObject.SetActive(value: true);
					if (IsUsed(shardByContracts[indexFromData]))
					{
						SetColorForItem(shardByContracts[indexFromData], GetColorItem(shardByContracts[indexFromData].category));
					}
					else
					{
						SetColorForItem(shardByContracts[indexFromData], colorUnlockedButUnusued);
					}
					position = shardByContracts[indexFromData].rootTransform.position;
					position.z = UnityEngine.Random.Range(randomZ.x, randomZ.y);
					shardByContracts[indexFromData].rootTransform.position = position;
					shardByContracts[indexFromData].rootTransform.localScale = Vector3.one * UnityEngine.Random.Range(randomScale.x, randomScale.y);
				}
			}
		}
	}

	private bool IsUsed(ShardsByContract shards)
	{
		// A shard counts as used unless it has a worker quest whose guide entry exists and is
		// still locked.
		if (shards.WorkerQuest == null)
		{
			return true;
		}
		WorkerGuideEntriesData.WorkerGuideEntry entryAssociatedToQuest = WorkerGuideManager.singleton.data.GetEntryAssociatedToQuest(shards.WorkerQuest, searchAdditionnalDesc: false, checkUnlock: false);
		if (entryAssociatedToQuest == null)
		{
			return true;
		}
		return entryAssociatedToQuest.IsUnlock();
	}

	private void SetColorForItem(ShardsByContract shard, ColorByCategorie colors)
	{
		shard.itemRenderer.color = colors.colorWeapon;
		shard.cageRenderer.color = colors.colorCage;
		shard.outsideHalo.material.SetColor("_Color", colors.colorHalo);
	}

	private int GetIndexFromData(ContractData data)
	{
		for (int i = 0; i < shardByContracts.Count; i++)
		{
			// Matching is by contract GUID, so every shardByContracts entry needs its contract
			// set.
			if (shardByContracts[i].contract.GetGuid().Equals(data.GetGuid()))
			{
				return i;
			}
		}
		return -1;
	}

	private ColorByCategorie GetColorItem(Category category)
	{
		// Returns the first entry for the category, or null when none is configured.
		for (int i = 0; i < colorByCategorie.Count; i++)
		{
			if (colorByCategorie[i].category == category)
			{
				return colorByCategorie[i];
			}
		}
		return null;
	}

	public void Update()
	{
		for (int i = 0; i < shardByContracts.Count; i++)
		{
			UpdateShardPosition(shardByContracts[i]);
		}
		for (int j = 0; j < baseContract.Count; j++)
		{
			UpdateShardPosition(baseContract[j]);
		}
	}

	public void UpdateShardPosition(ShardsByContract shard)
	{
		// Example: with maxPos at y 10 and initPos at y 0, a shard at y 10.2 snaps to y 0 and
		// keeps its x and z. At speed 2 and a 0.016 s frame it instead rises 0.032.
		if (shard.rootTransform.position.y > maxPos.position.y)
		{
			shard.rootTransform.position = new Vector3(shard.rootTransform.position.x, initPos.position.y, shard.rootTransform.position.z);
		}
		else
		{
			shard.rootTransform.position += Vector3.up * Time.deltaTime * shard.Speed;
		}
	}
}
