/*
 * Empty asset type, referenced from GameLibrary but holding no data.
 */
using UnityEngine;

public class QuestLibrary : ScriptableObject
{
}
