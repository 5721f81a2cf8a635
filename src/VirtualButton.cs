/*
 * Tracks whether a UI button is held. Pointer down sets the public isPressed and scales the button
 * to 1.12, and pointer up clears the flag and restores scale 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    RectTransform rt;
    public bool isPressed;

    public Image myImage;
    public Sprite defaultSprite, heldSprite;
    private float downTime;

    private void Start() {
        rt = GetComponent<RectTransform>();
    }

    private void Update() {
        // With no heldSprite assigned, the button never swaps sprites and downTime does not count.
        if (!heldSprite) {
            return;
        }

        if (isPressed) {
            downTime += Time.deltaTime;

            // After more than 0.6 seconds held, heldSprite shows; releasing resets the timer and
            // restores defaultSprite.
            if (downTime > 0.6f) {
                myImage.sprite = heldSprite;
            }
        }
        else {
            downTime = 0;

            if(myImage.sprite != defaultSprite) {
                myImage.sprite = defaultSprite;
            }
        }
    }

    //Touch Down
    public void OnPointerDown(PointerEventData eventData) {
        isPressed = true;
        rt.localScale = new Vector3(1.12f, 1.12f, 1.12f);
    }

    //Touch up
    public void OnPointerUp(PointerEventData eventData) {
        isPressed = false;
        rt.localScale = new Vector3(1f, 1f, 1f);
    }
}
