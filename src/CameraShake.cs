using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the game camera: ShakeCamera jolts its local position by up to the given amount for the
/// given seconds, then puts it back.
/// </summary>
public class CameraShake : MonoBehaviour
{
    private Vector3 restPosition;

    void Start()
    {
        restPosition = transform.localPosition;
    }

    public void ShakeCamera(float amount, float duration)
    {
        StartCoroutine(Shake(amount, duration));
    }

    IEnumerator Shake(float amount, float duration)
    {
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            transform.localPosition = restPosition + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
            yield return null;
        }

        transform.localPosition = restPosition;
    }
}
