/*
 * Enemy-contact gate for the stage. While it is shielded, an enemy touching it triggers a blast
 * instead of a loss. Once the shield drops, the next enemy contact ends the stage as lost, but
 * only if the stage has not already finished.
 */
using UnityEngine;

public class BattleGate : MonoBehaviour {
    public int soundId;
    private bool m_Shielded;

    private void Start() {
        GateInit();
    }

    public void GateInit() {
        m_Shielded = true;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        Character gameCharacter = other.GetComponent<Character>();
        if (gameCharacter && !gameCharacter.isAlly) {
            if(m_Shielded) {
                StartCoroutine(ShieldBlast());
            }
            else if (!BattleManager.Instance.StageFinished) {
                BattleManager.Instance.FinishStage(false);
            }
        }
    }

    public void ShieldBack() {
        m_Shielded = true;
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so at world speed 0.2 the 0.3 s pause lasts about 1.5 real
    /// seconds. The shield stays up until the very end, so enemy contacts during the blast start
    /// further blasts.
    /// </summary>
    private System.Collections.IEnumerator ShieldBlast() {
        BattleFeedback.Instance.PlaySFXDedicated(soundId);
        BattleManager.Instance.SetWorldSpeed(.2f);
        yield return new WaitForSeconds(.3f);
        foreach(Character c in BattleManager.Instance.enemies) {
            c.Root(5f, true);
            c.AbsoluteKnockback(25f);
        }
        yield return new WaitForSeconds(.01f);
        BattleManager.Instance.SetWorldSpeed(1f);
        yield return new WaitForSeconds(1f);
        m_Shielded = false;
    }
}
