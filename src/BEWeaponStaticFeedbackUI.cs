/*
 * Plays the reward feedback for a weapon. StartFeedback shows the container tinted by rarity and
 * stores the weapon and its slot index. When the appear animation ends, OnAppearAnimFinished waits
 * a configured delay. It then either ends directly or first flies a pooled moving UI object to the
 * additional-weapon slot at weaponIndex. End stops that slot's cooldown display, spawns a pooled
 * weapon VFX at the first player, raises OnFeedbackDone and hides this object.
 */
using Magic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BEWeaponStaticFeedbackUI : MonoBehaviour
{
	public BEWeaponStaticFeedbackUIData data;

	public Image signImage;

	public GameObject container;

	private int weaponIndex;

	private Flag weapon;

	public event Action OnFeedbackDone;

	private void Awake()
	{
		// Both assets loaded here are the ones instantiated later through PoolManager, in
		// StartTravelling and End.
		ResourceLoader.singleton.LoadSingle(data.vfxWeapon);
		ResourceLoader.singleton.LoadSingle(data.movingObjectUI);
	}

	public void StartFeedback(int rarity, int weaponIndex, Flag weapon)
	{
		container.gameObject.SetActive(true);
		// rarity indexes rarityColor directly, so it must be within that array's range.
		signImage.color = data.rarityColor[rarity];
		gameObject.SetActive(true);

		this.weaponIndex = weaponIndex;
		this.weapon = weapon;
	}

	public void OnAppearAnimFinished()
	{
		if (data.isTravelling)
		{
			MagicUtility.RunAfter(StartTravelling, data.timeBeforeTravelling);
		}
		else
		{
			MagicUtility.RunAfter(End, data.timerAfterOpen);
		}
	}

	private void StartTravelling()
	{
		container.gameObject.SetActive(false);

		(GameObject go, PooledObject poolObj) = PoolManager.InstantiateAtPos(data.movingObjectUI,
			container.transform.position, Quaternion.identity, UIObjectsList.additionalWeaponsUI[weaponIndex].baseCanvas);
		GameObject movingWeaponUI = go;
		MovingObjectUI movingObj = movingWeaponUI.GetComponentInChildren<MovingObjectUI>();
		// On arrival, OnEndTravelling releases the moving object's pooled root and only then runs
		// End.
		movingObj.OnTravellingEnd += OnEndTravelling;
		movingObj.StartTravelling(UIObjectsList.additionalWeaponsUI[weaponIndex].gameObject,
			UIObjectsList.additionalWeaponsUI[weaponIndex].baseCanvas);
	}

	private void OnEndTravelling(MovingObjectUI movingObj)
	{
		PoolManager.Release(movingObj.GetComponentInParent<PooledObject>());
		End();
	}

	private void End()
	{
		// Display Weapon
		UIObjectsList.additionalWeaponsUI[weaponIndex].PlayCooldownStop();

		// Instantiate the weapon
		(GameObject go, PooledObject poolObj) = PoolManager.InstantiateAtPos(data.vfxWeapon,
			PlayerSpawner.GetFirstPlayer().controller.transform.position, Quaternion.identity, null);
		GameObject vfxWeapon = go;
		WeaponVisualBehavior visual = vfxWeapon.GetComponentInChildren<WeaponVisualBehavior>();
		visual.DisplayForWeapon(weapon);
		visual.OnTakeItem(true, false);
		// The VFX instance is returned to the pool 1.5 seconds after spawning, whatever its
		// animation is doing.
		MagicUtility.RunAfter(() => PoolManager.Release(poolObj), 1.5f);
		OnFeedbackDone?.Invoke();

		gameObject.SetActive(false);
	}
}
