// The project's data assets as Unity held them: ScriptableObjects filled from the JSON files in Data/
// (copied next to the program from src/Data), and the two library behaviours the game library holds.
using System;
using System.IO;
using UnityEngine;

namespace Example
{
    public static class GameData
    {
        public static CharacterLibrary CharacterLibrary;
        public static CampaignLibrary CampaignLibrary;
        public static ItemLibrary ItemLibrary;
        public static ExtraStageLibrary ExtraStageLibrary;
        public static QuestLibrary QuestLibrary;
        public static AchievementLibrary AchievementLibrary;
        public static GameConfiguration GameConfiguration;
        public static DialogData DialogData;

        /// <summary>Loads every asset; run after Prefabs.BuildAll so prefab names in the data resolve.</summary>
        public static void Load()
        {
            CharacterLibrary = Asset<CharacterLibrary>();
            CampaignLibrary = Asset<CampaignLibrary>();
            ItemLibrary = Asset<ItemLibrary>();
            QuestLibrary = Asset<QuestLibrary>();
            GameConfiguration = Asset<GameConfiguration>();
            DialogData = Asset<DialogData>();
            // Behaviours without fields: kept on asset objects, as components of a prefab.
            ExtraStageLibrary = EngineHost.Prefab("ExtraStageLibrary").AddComponent<ExtraStageLibrary>();
            AchievementLibrary = EngineHost.Prefab("AchievementLibrary").AddComponent<AchievementLibrary>();
        }

        static T Asset<T>() where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = typeof(T).Name;
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", typeof(T).Name + ".json")), asset);
            return asset;
        }
    }
}
