using System;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// UI fields that show one character's base stats; icons holds the eight stat icons.
/// </summary>
[Serializable]
public class BaseCharacterDataUIContainer
{
    public Image m_Avatar;
    public TextMeshProUGUI m_Health, m_Power, m_Defense, m_AttackRate, m_MoveSpeed, m_Evasion, m_Critical, m_ManaCost;
    public Image[] icons = new Image[8];
}
