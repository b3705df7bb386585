/*
 * A contract card that adds nothing to ContractElementUI's behavior.
 */
using Magic.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContractorContractElementUI : ContractElementUI
{
}
