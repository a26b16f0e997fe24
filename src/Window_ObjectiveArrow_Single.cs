/*
 * Draws one arrow pointing toward a world target. Each frame it places itself near the target,
 * pulled back toward the main camera in the XY plane and clamped inside the screen. It converts
 * that point from the main camera's screen space into the UI camera's space and then into the
 * parent's local space, turns to face the target, and bobs its image back and forth. It destroys
 * itself when canDestroy returns true. Setup must run before the first Update; SpawnArrow_Instance
 * calls it straight after Instantiate.
 */
using System;
using UnityEngine;

/*
 * Objective Arrow location - Single Arrow
 * */
public class Window_ObjectiveArrow_Single : MonoBehaviour {

    enum AnimState {
        Forward,
        Back
    }

    private Camera uiCamera;
    private Window_ObjectiveArrow.GetArrowPosition getArrowPosition;
    private Window_ObjectiveArrow.CanDestroy canDestroy;
    private AnimState animState;
    private RectTransform imageRectTransform;


    private void Awake() {
        imageRectTransform = transform.Find("Image").GetComponent<RectTransform>();
    }

    private void Update() {
        Vector3 arrowPosition = getArrowPosition();

        Vector3 uiCenter = arrowPosition;
        // Normalised before z is zeroed, so the XY step is shorter than one unit when the target
        // differs from the camera in depth.
        Vector3 targetDir = (arrowPosition - Camera.main.transform.position).normalized;
        targetDir.z = 0f;
        uiCenter += -targetDir;
        CapPointInsideScreen(ref uiCenter);
        Vector3 localPos = transform.parent.InverseTransformPoint(uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(uiCenter)));
        localPos.z = 0f;
        transform.localPosition = localPos;


        // When clamping moved the point, this points from the screen edge toward the target;
        // otherwise it is roughly targetDir, for example (0, 1) giving 90 degrees.
        Vector3 dir = arrowPosition - uiCenter;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.localEulerAngles = new Vector3(0, 0, angle);

        if (animState == AnimState.Forward) {
            // The image moves 200 units per second, so each sweep between -100 and -50 takes about
            // a quarter second.
            imageRectTransform.anchoredPosition += new Vector2(100f, 0f) * 2f * Time.deltaTime;
            if (imageRectTransform.anchoredPosition.x > -50f) {
                animState = AnimState.Back;
            }
        } else {
            imageRectTransform.anchoredPosition += new Vector2(-100f, 0f) * 2f * Time.deltaTime;
            if (imageRectTransform.anchoredPosition.x < -100f) {
                animState = AnimState.Forward;
            }
        }

        if (canDestroy()) {
            DestroySelf();
        }
    }

    private void CapPointInsideScreen(ref Vector3 globalPos) {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(globalPos);
        // 130-pixel margin from each screen edge; on a 1920-wide screen, an x of 1850 becomes
        // 1790.
        float capSize = 130f;
        if (screenPos.x > Screen.width - capSize) screenPos.x = Screen.width - capSize;
        if (screenPos.x < capSize) screenPos.x = capSize;
        if (screenPos.y > Screen.height - capSize) screenPos.y = Screen.height - capSize;
        if (screenPos.y < capSize) screenPos.y = capSize;

        globalPos = Camera.main.ScreenToWorldPoint(screenPos);
    }

    public void DestroySelf() {
        Destroy(gameObject);
    }

    public void Setup(Camera uiCamera, Window_ObjectiveArrow.GetArrowPosition getArrowPosition, Window_ObjectiveArrow.CanDestroy canDestroy) {
        this.uiCamera = uiCamera;
        this.getArrowPosition = getArrowPosition;
        this.canDestroy = canDestroy;
    }

}
