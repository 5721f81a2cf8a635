/*
 * Gives a UI element tap feedback: on pointer down it plays audioClip once through the sibling
 * AudioSource and fires a selection haptic.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MoreMountains.NiceVibrations;

public class TouchSound : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private AudioSource myAudio;

    public AudioClip audioClip;

    private void Start() {
        myAudio = GetComponent<AudioSource>();
    }

    public void OnPointerDown(PointerEventData eventData) {
        myAudio.PlayOneShot(audioClip);
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
    }

    /// <summary>
    /// Kept empty, so releasing the pointer does nothing.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {}
}
