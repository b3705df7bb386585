/*
 * Shows a row of soul visuals, one per point of max life, and hides one each time damage is
 * received, indexed by the remaining life. On each hit it also turns on the matching hit effect,
 * runs any loot action stored for that life value and runs the onHitAction list; on death it runs
 * lootOnDeath. The health and death managers are found on the controller when not assigned, and
 * their events are hooked while enabled and unhooked when disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoulContainerManager : MagicBehavior, IOnEnable, IOnDisable {
    public ClassicHealthManager healthManager;
    public DeathManager deathManager;
    public GameObject[] allVisual;
    public GameObject[] hitFX;//à activer pour la première fois
    public SpawnSoulsAction lootOnDeath;
    public GameAction[] onHitAction;

    #region Unity callbacks

    protected override void LinkAllDependencies() {
        if (healthManager == null) {
            healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
        }

        if (deathManager == null) {
            deathManager = controller.GetComponentInChildren<DeathManager>();
        }
    }

    #endregion
    public List<SpawnSoulsAction> lootListOnHit = new List<SpawnSoulsAction>();
    #region Main methods
    /// <summary>
    /// Resizes the loot slots to max life, all null, so a slot drops nothing until something
    /// assigns it, then resets the visuals.
    /// </summary>
    public void SetNumberOfState() {
        lootListOnHit.Clear();

        int maxLife = (int)(healthManager.allData.CurrentData.maxLifeHandle.GetValue(controller));
        for (int i = 0; i < maxLife; i++) {
            lootListOnHit.Add(null);
        }

        SetVisualNotRunTime(maxLife);
    }

    public void DropSoulWhenHit() {
        float currentLife = healthManager.CurrentLife;
        // Life is truncated to an index: max life 3 and life 2.5 after a hit give index 2, so
        // allVisual[2] is hidden and hitFX[2] shown.
        if (lootListOnHit.Count > (int)currentLife && lootListOnHit[(int)currentLife] != null) {
            lootListOnHit[(int)currentLife].Action(controller);
        }
        SetVisual((int)currentLife);
        hitFX[(int)currentLife].gameObject.SetActive(true);

        for (int i = 0; i < onHitAction.Length; i++) {
            if (onHitAction[i]) {
                onHitAction[i].Action(this);
            }
        }
    }

    public void OnGoDeath(DeathManager deathManager) {
        if (lootOnDeath != null) {
            lootOnDeath.Action(controller);
        }
    }
    #endregion
    #region Event callbacks
    public void OnEnableBehavior() {
        if (healthManager != null) {
            healthManager.OnReceiveDamage += DropSoulWhenHit;
        }

        if (deathManager != null) {
            deathManager.OnDeath += OnGoDeath;
        }

        SetVisualNotRunTime((int)healthManager.allData.CurrentData.maxLifeHandle.GetValue(controller));// à invoquer si on change le nbre de max life pendant le jeu
    }

    public void OnDisableBehavior() {
        if (healthManager != null) {
            healthManager.OnReceiveDamage -= DropSoulWhenHit;
        }

        if (deathManager != null) {
            deathManager.OnDeath -= OnGoDeath;
        }
    }
    #endregion
    public void SetVisual(int currentLife) {
        allVisual[currentLife].SetActive(false);
    }

    /// <summary>
    /// Hides every visual, then shows the first stackNumber; allVisual needs at least that many
    /// entries.
    /// </summary>
    private void SetVisualNotRunTime(int stackNumber) {
        for (int i = 0; i < allVisual.Length; i++) {
            allVisual[i].SetActive(false);
        }

        for (int i = 0; i < stackNumber; i++) {
            allVisual[i].SetActive(true);
        }
    }
}
