using System;
using System.IO;
using Example;
using UnityEngine;

/// <summary>
/// Starts the example host on a fresh save folder and drives it with typed commands.
/// </summary>
public abstract class GameFixture : IDisposable
{
    protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "lane-battler-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>Starts the program and enters the game scene.</summary>
    protected string EnterGame()
    {
        string log = Host.Start(SaveDir);
        log += Run("wait 1", "tap StartCanvas/Start", "wait 2");
        return log;
    }

    /// <summary>Enters the game with a saved profile named Bob; the tutorial is skipped unless asked for.</summary>
    protected string NewProfile(bool keepTutorial = false)
    {
        string log = EnterGame();
        log += Run("type UserCreationPanel/NicknameField Bob", "tap UserCreationPanel/Done", "wait 0.5");
        if (!keepTutorial)
            log += Run("key escape", "tap Tutorial(Clone)/SkipPanel/Yes");
        return log;
    }

    protected static string Run(params string[] commands)
    {
        string log = string.Empty;
        foreach (string c in commands)
            log += Host.Command(c);
        return log;
    }

    protected static GameObject Find(string path) => Host.Find(path);

    /// <summary>The formation panel's unit list entries.</summary>
    protected const string List = "FormationCanvas/FormationPanel/CharacterList/CharacterItem(Clone)";

    protected static string Text(string path) => Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;

    protected static bool Interactable(string path) => Find(path).GetComponent<UnityEngine.UI.Button>().interactable;

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
    }
}
