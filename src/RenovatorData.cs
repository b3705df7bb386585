/*
 * ContractData subtype adding no members, used for renovator contracts.
 */
using Magic.Enumerations;
using Magic.Helpers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using static Magic.Enumerations.ENums;



public class RenovatorData : ContractData
{

}
