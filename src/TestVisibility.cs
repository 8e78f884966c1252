/*
 * Each frame, logs "NotInView" when off-screen, else raycasts from the main camera toward this
 * object and logs the first non-trigger hit's tag.
 */
using UnityEngine;

public class TestVisibility : MonoBehaviour {

    public LayerMask m_LayerMask;

    Renderer render;

    void Start () {
        render = GetComponent<Renderer>();
    }

    void Update () {
        if (!render.isVisible)
        {
            Debug.Log("NotInView");
            return;
        }
        Ray r = Camera.main.ViewportPointToRay(Vector2.one * 0.5f);
        // Keeps the viewport-centre origin but re-aims the ray at this object.
        r.direction = gameObject.transform.position - Camera.main.gameObject.transform.position;

        RaycastHit hitInfo;
        if (Physics.Raycast(r, out hitInfo, 100, m_LayerMask,QueryTriggerInteraction.Ignore))
        {
            Debug.Log(hitInfo.collider.gameObject.tag);
        }
    }
}
