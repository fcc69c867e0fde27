/*
 * Drives the title screen's start and sign-in widgets from OnlineHandler's sign-in result. Start
 * keeps the screen awake, disables the start button and subscribes to OnSignedChanged, so
 * OnlineHandler.Instance must already exist; OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameStartManager : MonoBehaviour
{
    public static GameStartManager Instance;

    [SerializeField] private Button m_StartButton;
    [SerializeField] private GameObject m_StartText;
    [SerializeField] private GameObject m_SigninButton;
    
    void Awake()
    {
        // Each new instance replaces the static reference.
        Instance = this;
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Clear();

        OnlineHandler.Instance.OnSignedChanged += HandleSignedChanged;
    }

    private void OnDestroy()
    {
        OnlineHandler.Instance.OnSignedChanged -= HandleSignedChanged;
    }

    public void SignIn()
    {
        OnlineHandler.Instance.SignInWithPlayGames();
    }

    public void HandleSignedChanged(bool value)
    {
        // The start button is enabled whatever the value, so a failed sign-in still lets play
        // begin.
        m_StartButton.interactable = true;
        m_StartText.SetActive(true);
        m_SigninButton.SetActive(false);
    }

    public void Clear()
    {
        m_StartButton.interactable = false;
        m_StartText.SetActive(false);
        m_SigninButton.SetActive(false);
    }
}
