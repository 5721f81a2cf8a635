/*
 * Spins its object about its own up axis at speed degrees per second.
 */
using UnityEngine;

public class RotateTrack : MonoBehaviour
{
    public float speed = 5;
    void Update()
    {
        transform.Rotate(Vector3.up * speed * Time.deltaTime);
    }
}
