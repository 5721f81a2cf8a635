/*
 * Gives a UI element a small press effect: while the pointer is down each scale axis grows by
 * scaleAmount, and on release the base scale is restored. The base is read from the RectTransform
 * at Start or taken from overrideScaleV3 when overrideScale is set; with a base of 1 and the
 * default 0.02, a press scales to 1.02.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    RectTransform rt;
    Vector3 startScale;
    public bool overrideScale;
    public Vector3 overrideScaleV3;
    public float scaleAmount = 0.02f;

    void Start()
    {
        rt = GetComponent<RectTransform>();

        if (!overrideScale)
        {
            startScale = rt.localScale;
        }
        else
        {
            startScale = overrideScaleV3;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        rt.localScale = new Vector3(startScale.x + scaleAmount, startScale.y + scaleAmount, startScale.z + scaleAmount);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        rt.localScale = startScale;
    }
}
