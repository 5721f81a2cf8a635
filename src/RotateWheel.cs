/*
 * Spins its object about its own right axis at speed degrees per second.
 */
using UnityEngine;

public class RotateWheel : MonoBehaviour
{
    public float speed = 300;
    void Update()
    {
        transform.Rotate(Vector3.right * speed * Time.deltaTime);
    }
}
