/*
 * Asset holding separate ally and enemy character arrays, which GameLibrary indexes by character
 * ID.
 */
using UnityEngine;


public class CharacterLibrary : ScriptableObject
{
    [SerializeField]
    private CharacterData[] m_AllyData;

    [SerializeField]
    private CharacterData[] m_EnemyData;

    public CharacterData[] AllyData => m_AllyData;

    public CharacterData[] EnemyData => m_EnemyData;
}
