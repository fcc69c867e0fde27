/*
 * Collectible item drop. Init looks up the consumable by id, shows its sprite and scatters it with
 * a one-second tween. It then flies toward a fixed screen point and adds one to that item's stock.
 */
using UnityEngine;

public class BattleItemDrop : MonoBehaviour {
    private SpriteRenderer rend;
    private ConsumeableItem item;

    private void Awake() {
        rend = GetComponentInChildren<SpriteRenderer>();
    }

    public void Init(int id) {
        item = GameManager.Instance.gameLibrary.ItemLibrary.ConsumeableItem(id);
        rend.sprite = item.ItemData.ItemPreview;
        iTween.MoveBy(gameObject, new Vector3(Random.Range(-2f, 2f), Random.Range(-.4f, 0.2f), 0), 1f);
        StartCoroutine(LerpToManaRect());
    }

    private System.Collections.IEnumerator LerpToManaRect() {
        

        yield return new WaitForSeconds(2f);
        Vector3 origin = transform.position;
        float coeff = 0.001f;
        RectTransform battle = GameManager.Instance.battleCanvas.transform as RectTransform;
        RectTransform mana = BattleManager.Instance.m_ManaTransform;

        
        Vector3 viewPort = new Vector3(100, Screen.height / 6f, 0);
        Vector3 target = Camera.main.ScreenToWorldPoint(viewPort);
        // coeff grows by coeff*5*dt each frame, roughly e^(5t). Starting from 0.001 it reaches 1
        // in about ln(1000)/5 ≈ 1.4 s, so the flight starts slowly and accelerates.
        while (coeff < 1) {
            viewPort = Vector3.Lerp(origin, target, coeff);
            // Height follows coeff squared, so it lags behind the horizontal motion and the path
            // curves.
            viewPort.y = Vector3.Lerp(origin, target, coeff * coeff).y;
            transform.position = viewPort;
            coeff += coeff * 5f * Time.deltaTime;
            yield return null;
        }
        item.Stock += 1;
        // RefreshItemStock re-inits every item button so the new stock count and colour show.
        BattleManager.Instance.RefreshItemStock();
        Destroy(gameObject);
    }

    private void UpdateLayer() {
        rend.sortingOrder = Mathf.Abs(Mathf.FloorToInt(-transform.position.y * 100));
    }
}
