/*
 * Plays scripted dialogs from a DialogData asset as typewriter text. StartDialog picks a dialog
 * and starts RunningDialog for its first sentence. SkipSentence either completes the text being
 * typed or advances to the next sentence, and the panel hides after the last sentence. Start opens
 * dialog 0 automatically.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogData : ScriptableObject
{
  public Dialog[] dialogs;
  public DialogCharacter[] character;
}

public class DialogManager : MonoBehaviour
{
  [SerializeField] private GameObject dialogPanel;
  [SerializeField] private Image leftCharacter, rightCharacter;
  [SerializeField] private TextMeshProUGUI leftName, rightName, dialogText;
  [SerializeField] private DialogData dialogData;
  [SerializeField] private Animator dialogAnim;
  private Dialog m_Dialog;
  private int m_CurrentSenteceID;
  private int m_SentencePointer;
  private string m_RunningSentence;
  private string m_CurrentSentence;
  private GameManager gameManager;
  private string lastActive;

  private void Start()
  {
    gameManager = GameManager.Instance;
    StartDialog(0);
  }

  public void StartDialog(int id)
  {
    m_CurrentSenteceID = 0;
    m_Dialog = dialogData.dialogs[id];
    dialogPanel.SetActive(true);
    StartCoroutine(RunningDialog());
  }

  public void SkipSentence()
  {
    gameManager.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
    // Jumping the pointer to the end also ends the typing loop after its current wait, so a second
    // press is needed to advance.
    if (m_SentencePointer < m_CurrentSentence.Length)
    {
      m_RunningSentence = m_CurrentSentence;
      m_SentencePointer = m_CurrentSentence.Length;
      dialogText.text = m_RunningSentence;
    }
    else
    {
      NextSentence();
    }
  }

  private void NextSentence()
  {
    m_CurrentSenteceID++;
    if (m_CurrentSenteceID < m_Dialog.senteces.Length)
    {
      StartCoroutine(RunningDialog());
    }
    else
    {
      // Resetting lastActive makes the next dialog fire its side trigger even when the same side
      // speaks first.
      lastActive = string.Empty;
      dialogPanel.SetActive(false);
    }
  }

  private IEnumerator RunningDialog()
  {
    var s = m_Dialog.senteces[m_CurrentSenteceID];
    var left = dialogData.character[s.leftCharacterID];
    var right = dialogData.character[s.rightCharacterID];
    var active = s.isLeft ? "Left" : "Right";
    // The animator trigger fires only when the speaking side changes between sentences.
    if (lastActive != active )
    {
      dialogAnim.SetTrigger(active);
      lastActive = active;
    }
    
    leftName.text = left.characterName;
    leftCharacter.sprite = left.portrait;
    rightName.text = right.characterName;
    rightCharacter.sprite = right.portrait;
    m_CurrentSentence = s.sentence;
    m_RunningSentence = string.Empty;
    m_SentencePointer = 0;
    while (m_SentencePointer < m_CurrentSentence.Length)
    {
      m_RunningSentence += m_CurrentSentence[m_SentencePointer];
      m_SentencePointer++;
      dialogText.text = m_RunningSentence;
      // One character is added per 0.01 s, so a 50-character line takes at least half a second.
      yield return new WaitForSeconds(.01f);
    }
  }
}
