/*
 * Mana pickup. On start it scatters with a one-second tween and waits two seconds. It then
 * accelerates in a straight line toward a screen point and adds one mana before destroying itself.
 */
using UnityEngine;

public class BattleMana : MonoBehaviour {
    private SpriteRenderer manaSprite;

    private void Start() {
        manaSprite = GetComponentInChildren<SpriteRenderer>();
        iTween.MoveBy(gameObject, new Vector3(Random.Range(-2f, 2f), Random.Range(-.4f, 0.2f), 0), 1f);
        StartCoroutine(LerpToManaRect());
        InvokeRepeating("UpdateLayer", 0, 1);
    }
    
    private System.Collections.IEnumerator LerpToManaRect() {


        yield return new WaitForSeconds(2f);
        Vector3 origin = transform.position;
        float coeff = 0.001f;
        RectTransform battle = GameManager.Instance.battleCanvas.transform as RectTransform;
        RectTransform mana = BattleManager.Instance.m_ManaTransform;


        Vector3 viewPort = new Vector3(100, Screen.height / 4f, 0);
        Vector3 newPos = Camera.main.ScreenToWorldPoint(viewPort);
        while (coeff < 1) {
            transform.position = Vector3.Lerp(origin, newPos, coeff);
            // Same exponential ramp as the item drop: starting from 0.001 it takes about 1.4 s to
            // reach 1.
            coeff += coeff * 5f * Time.deltaTime;
            yield return null;
        }
        BattleManager.Instance.AddMana(1);
        Destroy(gameObject);
    }

    private void UpdateLayer() {
        // Objects lower on screen get a higher sorting order, so they draw in front. For example,
        // y = -1.23 gives an order of 123.
        manaSprite.sortingOrder = Mathf.Abs(Mathf.FloorToInt(-transform.position.y * 100));
    }
}
