using UnityEngine;

/// <summary>
/// Has no behaviour; the trap reads its settings from PeriodicDamageTriggerData.
/// </summary>
public class PeriodicTriggerDamageData : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
