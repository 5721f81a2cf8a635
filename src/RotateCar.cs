/*
 * Spins an object around its own vertical axis until a fixed view is chosen, then turns it
 * smoothly to that view.
 */
using UnityEngine;

public class RotateCar : MonoBehaviour
{
    /// <summary>
    /// Speed of the continuous spin, in degrees per second.
    /// </summary>
    public float rotateSpeed;

    private Quaternion targetRot;

    private bool doRotate = true;

    void Update()
    {
        if (doRotate) {
            transform.Rotate(Vector3.up * rotateSpeed * Time.deltaTime);
        }
        else {
            if(transform.rotation != targetRot) {
                // Turns at most 300 degrees per second, so even the 180-degree front view is
                // reached in about 0.6 seconds.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, 300 * Time.deltaTime);
            }
        }
    }

    public void RearView() {
        doRotate = false;
        targetRot = Quaternion.Euler(0, 0, 0);
    }

    public void SideView() {
        doRotate = false;
        targetRot = Quaternion.Euler(0, 90, 0);
    }

    public void FrontView() {
        doRotate = false;
        targetRot = Quaternion.Euler(0, 180, 0);
    }

    //Called on respawn
    public void RotateView() {
        // The spin resumes from whatever angle the object is at, and targetRot is left unchanged.
        doRotate = true;
    }
}
