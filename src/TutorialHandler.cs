/*
 * Runs a fixed, step-by-step first-play tutorial as one coroutine. Each step attaches a click
 * listener to a scene button, a panel or the unit items. When the player clicks, the step handler
 * detaches its listener and sets a shared completion flag, which lets the coroutine move on to the
 * next step. The back event toggles a skip prompt. Finishing or skipping records the tutorial as
 * done, saves the user data and destroys this object.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class TutorialHandler : MonoBehaviour
{
    public delegate void CompleteAction();

    /// <summary>
    /// Declared but never raised here; completion goes through FinishTutorial.
    /// </summary>
    public event CompleteAction OnCompleted;

    [SerializeField]
    private GameObject skipPanel;

    [SerializeField]
    GameObject[] tutorialPanels;

    Button m_Step1Button;
    Button m_Step3Button;
    Button m_Step7Button;
    Button m_Step8Button;
    Button m_Step10Button;
    Button m_Step11Button;

    /// <summary>
    /// Set by a step handler and cleared after each WaitUntil, so the next wait blocks until the
    /// next step completes.
    /// </summary>
    bool m_StepCompleted = false;
    int m_CurrentStep = 0;

    void Start()
    {
        GameManager.Instance.gamePanels.OnBack += TutorialSkip;

        // Looked up once at start; SkipTutorial uses it without a null check.
        m_Step1Button = GameObject.Find("BaseCanvas/MainBasePanel/BottomBar/Battlefield").GetComponent<Button>();
        StartCoroutine(TutorialOne());
    }

    void TutorialSkip()
    {
        // Swapping the two handlers keeps only one of them subscribed, so back presses alternate
        // between opening and closing the skip prompt.
        GameManager.Instance.gamePanels.OnBack -= TutorialSkip;
        GameManager.Instance.gamePanels.OnBack += CancelSkip;
        skipPanel.SetActive(true);
    }

    public void CancelSkip()
    {
        GameManager.Instance.gamePanels.OnBack += TutorialSkip;
        GameManager.Instance.gamePanels.OnBack -= CancelSkip;
        skipPanel.SetActive(false);
    }

    public void SkipTutorial()
    {
        GameManager.Instance.gamePanels.OnBack -= CancelSkip;
        // The skip can leave a step's listener attached; none may call into the destroyed handler. The
        // unit items are looked up before the panels close.
        m_Step1Button.onClick.RemoveListener(StepOne);
        if (m_Step3Button) m_Step3Button.onClick.RemoveListener(StepThree);
        if (m_Step7Button) m_Step7Button.onClick.RemoveListener(StepSeven);
        if (m_Step8Button) m_Step8Button.onClick.RemoveListener(StepEight);
        if (m_Step10Button) m_Step10Button.onClick.RemoveListener(StepTen);
        if (m_Step11Button) m_Step11Button.onClick.RemoveListener(StepEleven);
        foreach (CharacterItemUI item in FindObjectsOfType<CharacterItemUI>())
        {
            item.OnClick -= StepFour;
            item.OnClick -= StepFive;
        }
        // Runs after the unit listeners are removed, as the existing comment requires.
        GameManager.Instance.gamePanels.CloseAllPanel();

        FinishTutorial();
    }

    IEnumerator TutorialOne()
    {
        tutorialPanels[0].SetActive(true);

        // GameObject.Find only returns active objects. The lookups run a frame after the UI
        // changes so that newly shown objects can be found.
        yield return new WaitForEndOfFrame();

        m_StepCompleted = false;
        m_CurrentStep = 0;

        m_Step1Button.onClick.AddListener(StepOne);

        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        // Adding a Button makes the whole panel clickable. StepTwo destroys this Button again.
        tutorialPanels[1].AddComponent<Button>().onClick.AddListener(StepTwo);

        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        yield return new WaitForEndOfFrame();

        m_Step3Button = GameObject.Find("FormationCanvas/BottomBar/Unit").GetComponent<Button>();
        m_Step8Button = GameObject.Find("FormationCanvas/BottomBar/Battle").GetComponent<Button>();

        m_Step8Button.interactable = false;

        m_Step3Button.onClick.AddListener(StepThree);
        
        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        yield return new WaitForEndOfFrame();

        m_Step7Button = GameObject.Find("FormationCanvas/FormationPanel/Header/Close").GetComponent<Button>();
        m_Step7Button.interactable = false;

        CharacterItemUI[] units = FindObjectsOfType<CharacterItemUI>();

        foreach (CharacterItemUI item in units)
        {
            item.OnClick += StepFour;
        }

        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;


        foreach (CharacterItemUI item in FindObjectsOfType<CharacterItemUI>())
        {
            item.OnClick += StepFive;
        }

        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        // A second completion is needed here, for example a call to the public StepSix. It
        // advances from panel 5 to panel 6.
        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        // Panel 6 is hidden while the player fills the formation. It returns once the count is
        // above 2, that is, at three units.
        tutorialPanels[6].SetActive(false);
        yield return new WaitUntil(() => GameManager.Instance.formationManager.ActiveFormationUnitCount > 2);

        tutorialPanels[6].SetActive(true);

        m_Step7Button.onClick.AddListener(StepSeven);
        m_Step7Button.interactable = true;

        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        m_Step8Button.onClick.AddListener(StepEight);
        m_Step8Button.interactable = true;

        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        m_Step10Button = GameObject.Find("BattleCanvas/BattleResources/ManaUpgrade").GetComponent<Button>();
        m_Step11Button = GameObject.Find("BattleCanvas/BattleResources/ResourceToggle").GetComponent<Button>();

        tutorialPanels[8].AddComponent<Button>().onClick.AddListener(StepNine);
        
        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        m_Step10Button.onClick.AddListener(StepTen);

        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        m_Step11Button.onClick.AddListener(StepEleven);

        yield return new WaitUntil(() => m_StepCompleted);
        m_StepCompleted = false;

        // Destroying the object also stops this coroutine.
        FinishTutorial();

    }

    void FinishTutorial()
    {
        if(m_Step7Button)
            m_Step7Button.interactable = true;

        if(m_Step8Button)
            m_Step8Button.interactable = true;

        // Keeps OnBack from calling into the handler after it is destroyed.
        GameManager.Instance.gamePanels.OnBack -= TutorialSkip;

        GameManager.Instance.user.BasicTutorial = true;

        GameManager.Instance.SaveUserData();

        Destroy(gameObject);
    }

    /// <summary>
    /// Hides the current panel and shows the next one. For example, StepOne moves from panel 0 to
    /// panel 1, and StepTen from panel 9 to panel 10. The index is not bounds-checked.
    /// </summary>
    void CompleteStep()
    {
        tutorialPanels[m_CurrentStep].SetActive(false);
        m_CurrentStep++;
        tutorialPanels[m_CurrentStep].SetActive(true);
        m_StepCompleted = true;
    }

    #region Steps

    void StepOne()
    {
        m_Step1Button.onClick.RemoveListener(StepOne);
        CompleteStep();
    }

    void StepTwo()
    {
        Destroy(tutorialPanels[1].GetComponent<Button>());
        CompleteStep();
    }

    void StepThree()
    {
        m_Step3Button.onClick.RemoveListener(StepThree);
        CompleteStep();
    }

    /// <summary>
    /// Listeners are removed from every item, so clicking any one unit completes the step only
    /// once.
    /// </summary>
    void StepFour()
    {
        CharacterItemUI[] units = FindObjectsOfType<CharacterItemUI>();

        foreach (CharacterItemUI item in units)
        {
            item.OnClick -= StepFour;
        }

        CompleteStep();
    }

    void StepFive()
    {
        CharacterItemUI[] units = FindObjectsOfType<CharacterItemUI>();

        foreach (CharacterItemUI item in units)
        {
            item.OnClick -= StepFive;
        }

        CompleteStep();
    }

    public void StepSix()
    {
        CompleteStep();
    }

    void StepSeven()
    {
        m_Step7Button.onClick.RemoveListener(StepSeven);
        CompleteStep();
    }

    void StepEight()
    {
        m_Step8Button.onClick.RemoveListener(StepEight);
        CompleteStep();
    }


    void StepNine()
    {
        Destroy(tutorialPanels[8].GetComponent<Button>());
        CompleteStep();
    }

    void StepTen()
    {
        m_Step10Button.onClick.RemoveListener(StepTen);
        CompleteStep();
    }

    /// <summary>
    /// The last step hides panel 10 without advancing, so no panel 11 is required.
    /// </summary>
    void StepEleven()
    {
        m_Step11Button.onClick.RemoveListener(StepEleven);
        tutorialPanels[m_CurrentStep].SetActive(false);
        m_StepCompleted = true;
    }

    void StepTwelve()
    {
        CompleteStep();
    }

    void StepThirteen()
    {
        CompleteStep();
    }

    void StepFourteen()
    {
        CompleteStep();
    }
    #endregion
}
