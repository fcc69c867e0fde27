/*
 * Moves the camera sideways between a town area and a battleground area, and lets the player drag
 * and fling it inside bounds set per area. ToTown and ToPreBattle switch canvases, then start a
 * coroutine that waits for the m_Busy flag to clear, eases the camera with MoveTo and sets the
 * clamp range with SetMinMax. InitDrag, Dragging, Delta, EndDrag and Swipe handle touch panning.
 * Every movement passes the camera's shift, with its sign reversed, to both environments, and most
 * movements also reposition the minimap rect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CameraMovement : MonoBehaviour
{
    public RectTransform minimapCamera;

    public Environtment town;
    public Environtment battleGround;

    private Vector3 Origin;
    private Vector3 Diference;

    private bool Drag= false;

    private Camera m_camera;
    private float minX, maxX;
    private float deltaPos;
    private float lastMousePos;
    private float ratio;

    /// <summary>
    /// True while a transition is moving the camera, so a second transition waits instead of
    /// fighting it.
    /// </summary>
    private bool m_Busy;

    private GameManager m_gameManager;

    void Start()
    {
        m_camera = GetComponent<Camera>();

        ratio = ((float)Screen.width / (float) Screen.height);

        // Keeps the minimap rect at the screen's aspect ratio, with its current height.
        minimapCamera.sizeDelta = new Vector2(ratio * minimapCamera.rect.height, minimapCamera.rect.height);

        m_gameManager = GameManager.Instance;
        
        ToTown();
    }

    public void ToTown()
    {
        m_gameManager.baseManager.LoadUserData();
        
        m_gameManager.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        m_gameManager.battleCanvas.SetActive(false);
        m_gameManager.formationCanvas.SetActive(false);

        m_gameManager.baseCanvas.SetActive(true);

        m_gameManager.UnloadBattleground();

        StartCoroutine(GoingToTown());
    }

    private IEnumerator GoingToTown()
    {
        yield return new WaitForEndOfFrame();

        town = m_gameManager.Town;

        m_gameManager.baseCanvas.SetActive(true);
        m_gameManager.formationCanvas.SetActive(false);

        yield return new WaitUntil(() => !m_Busy);

        m_gameManager.bGMHandler.ChangeBGM(0, true);

        m_Busy = true;
        // With ratio 1.78 the target is about -163.6, and the clamp range becomes -185 to -163.6.
        yield return StartCoroutine(MoveTo(-160 - (ratio * 2)));
        SetMinMax(-185, -160 - (ratio * 2));
        m_Busy = false;
    }

    public void ToPreBattle()
    {
        m_gameManager.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        m_gameManager.battleCanvas.SetActive(false);
        m_gameManager.formationCanvas.SetActive(true);
        m_gameManager.baseCanvas.SetActive(false);

        StartCoroutine(GoingToPreBattle());
    }

    private IEnumerator GoingToPreBattle()
    {
        yield return new WaitForEndOfFrame();

        battleGround = m_gameManager.Battleground;

        m_gameManager.baseCanvas.SetActive(false);
        m_gameManager.formationCanvas.SetActive(true);

        yield return new WaitUntil(() => !m_Busy);

        m_gameManager.bGMHandler.ChangeBGM(1, true);

        m_Busy = true;
        // With ratio 1.78 the camera stops at about -99.4, the left edge of a range that runs up
        // to -62.
        yield return StartCoroutine(MoveTo(-103 + (ratio * 2)));
        SetMinMax(-103 + (ratio * 2), -62);

        // Maps camera x to a minimap offset: x = -99.4 gives (80 - 99.4) * 10 = -194.
        minimapCamera.anchoredPosition = new Vector2(80 + gameObject.transform.position.x, 0) * 10;

        m_Busy = false;
    }

    private IEnumerator MoveTo(float targetX)
    {
        Vector3 newPos = gameObject.transform.position;
        float xPos = newPos.x;

        var t = 0f;

        while(t < 1)
        {
            // Each step shrinks as t nears 1, which gives an ease-out; the added dt keeps it from
            // stalling. Mathf.Lerp clamps t, so overshooting 1 still ends exactly on the target.
            t += Time.deltaTime * (1 - t + Time.deltaTime) * 4;
            newPos.x = Mathf.Lerp(xPos, targetX, t);
            var pos = gameObject.transform.position.x;

            gameObject.transform.position = newPos;
            // Passes old x minus new x: a camera move of 0.5 to the right passes -0.5.
            UpdateEnvirontment(pos - gameObject.transform.position.x);
            yield return null;
        }
    }

    public void SetMinMax(float min, float max)
    {
        minX = min;
        maxX = max;

        this.transform.position = new Vector3(Mathf.Clamp(this.transform.position.x, minX, maxX), 0, -10);
    }

    public void InitDrag()
    {
        Drag= true;
        // World point under the finger when the drag began; Dragging keeps that point under the
        // finger.
        Origin= m_camera.ScreenToWorldPoint(Input.mousePosition);

        lastMousePos = Input.mousePosition.x;

        StartCoroutine(Dragging());

        // Samples finger x every 0.1 s into deltaPos, which feeds the fling on release.
        InvokeRepeating("Delta", 0, 0.1f);
    }

    public IEnumerator Dragging()
    {
        while(Drag)
        {
            Diference= m_camera.ScreenToWorldPoint(Input.mousePosition)-this.transform.position;
            var pos = gameObject.transform.position.x;

            this.transform.position= new Vector3(Mathf.Clamp((Origin-Diference).x, minX, maxX), 0 , -10);
            minimapCamera.anchoredPosition = new Vector2(80 + gameObject.transform.position.x, 0) * 10;
            
            UpdateEnvirontment(pos - gameObject.transform.position.x);

            yield return null;
        }

        // Stops the Delta sampling; CancelInvoke cancels every Invoke on this component.
        CancelInvoke();
    }

    private void Delta()
    {
        float newMousePos = Input.mousePosition.x;

        deltaPos = newMousePos - lastMousePos;

        lastMousePos = newMousePos;
    }

    public void EndDrag()
    {
        Drag= false;

        StartCoroutine(Swipe());
    }

    private IEnumerator Swipe()
    {
        var t = 0f;
        // Converts pixels into a world shift per frame: 50 px at dt 0.016 gives 0.0128.
        deltaPos = deltaPos * Time.deltaTime * Time.deltaTime;

        var startDelta = deltaPos;

        // Runs for about one second while the shift decays linearly to zero, and stops early if a
        // new drag starts.
        while(!Drag && t<1)
        {
            var pos = gameObject.transform.position.x;
            // Subtracting moves the camera opposite to the finger, as dragging does.
            this.transform.position = new Vector3(Mathf.Clamp(transform.position.x - (deltaPos), minX, maxX), 0, -10);
            deltaPos = Mathf.Lerp(startDelta, 0, t);
            UpdateEnvirontment(pos - gameObject.transform.position.x);
            minimapCamera.anchoredPosition = new Vector2(80 + gameObject.transform.position.x, 0) * 10;
            t += Time.deltaTime;
            yield return null;
        }
    }

    private void UpdateEnvirontment(float value)
    {
        if(town) town.Translate(value);
        if(battleGround) battleGround.Translate(value);
    }
}
