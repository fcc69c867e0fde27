/*
 * Serializable data holders for game content and saved user data. BGMData pairs an intro clip with
 * a loop clip; a Dialog is an array of sentences, each naming a left and right character and
 * whether the left one speaks. Several user data structs carry no fields.
 */
using System;
using UnityEngine;

[Serializable]
public class BGMData
{
    public AudioClip m_Intro;
    public AudioClip m_Loop;
}

[Serializable]
public class Dialog
{
    public Sentence[] senteces;
}

[Serializable]
public class Sentence
{
    public int leftCharacterID;
    public int rightCharacterID;
    public bool isLeft;
    [TextArea]
    public string sentence;
}

[Serializable]
public class DialogCharacter
{
    public string characterName;
    public Sprite portrait;
}

[Serializable]
public class ConsumeableItemData
{
    public Sprite ItemPreview;
    public GameObject ItemPrefab;
}

[Serializable]
public struct UserUnitData
{
    public CharacterConstruct[] units;
}

[Serializable]
public struct UserFormationData
{
    public FormationData[] formations;
}

[Serializable]
public struct UserItemData { }

[Serializable]
public struct UserStageData { }

[Serializable]
public struct UserQuestData { }

[Serializable]
public struct UserAchievementData { }

[Serializable]
public struct UserBattleData { }

[Serializable]
public struct UserPurchaseData { }
