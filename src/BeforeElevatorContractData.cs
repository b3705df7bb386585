using UnityEngine;

#if UNITY_EDITOR
#else
using Sirenix.OdinInspector;
#endif
using Magic;
using Magic.Helpers;
using Magic.NanoQuest;

[ModuleConfiguration(generateButton = false)]
public class BeforeElevatorContractData : GameData, IDatabaseSaved
{
    [SerializeField]
    string guid;
    public string GetGuid() { return guid; }
    public void Reinit() { GetGuid(); }
    public BeforeElevatorContractEffectData Effects => effects;
    [SerializeField]
    BeforeElevatorContractEffectData effects;
    public bool ShouldCompleteQuest => shouldCompleteQuest;
    [SerializeField]
    bool shouldCompleteQuest;

    [SerializeField]
    bool hasQuest = true;
    public bool HasQuest => hasQuest;
    public QuestContractData QuestContract => questContract;
    [SerializeField, ShowIf(nameof(hasQuest))]
    QuestContractData questContract;

    public bool HasBeforeEventQuest => hasBeforeEventQuest;
    [SerializeField]
    bool hasBeforeEventQuest;
    public QuestContractData BeforeEventQuest => beforeEventQuest;
    [SerializeField, ShowIf("hasBeforeEventQuest")]
    QuestContractData beforeEventQuest;

    public string ContractLocKey => contractLocKey;
    [SerializeField, I2Term]
    string contractLocKey;

    public bool DisplayProgression => displayProgression;
    [SerializeField]
    bool displayProgression;
    public BeforeElevatorContract CreateInstance()
    {
        BeforeElevatorContract newInstance = new BeforeElevatorContract(this);
        newInstance.SelectEffects();
        return newInstance;
    }
}
