using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen steering wheel: dragging a finger around its centre turns it about z by the change of
/// the finger's angle, and it keeps its angle when let go. The car heads to -Rotation().
/// </summary>
public class VirtualWheel : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    RectTransform rt;
    float pointerAngle;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    //Touch Down
    public void OnPointerDown(PointerEventData eventData)
    {
        pointerAngle = AngleAround(eventData.position);
    }

    //Drag
    public void OnDrag(PointerEventData eventData)
    {
        float angle = AngleAround(eventData.position);
        rt.Rotate(0, 0, Mathf.DeltaAngle(pointerAngle, angle));
        pointerAngle = angle;
    }

    //Angle of a screen position around the wheel's centre, in degrees
    float AngleAround(Vector2 position)
    {
        Vector2 fromCentre = position - (Vector2)rt.position;

        return Mathf.Atan2(fromCentre.y, fromCentre.x) * Mathf.Rad2Deg;
    }

    //The wheel's z angle in degrees
    public float Rotation()
    {
        return rt.eulerAngles.z;
    }
}
