using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the camera. Shake moves the camera at random by up to amount for duration seconds of
/// game time, then puts it back where it rests.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public static CameraShake Instance;

    Vector3 restPosition;

    void Start()
    {
        Instance = this;
        restPosition = transform.localPosition;
    }

    public static void Shake(float duration, float amount)
    {
        Instance.StartCoroutine(Instance.shake(duration, amount));
    }

    IEnumerator shake(float duration, float amount)
    {
        float endTime = Time.time + duration;
        while (Time.time < endTime)
        {
            transform.localPosition = restPosition + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
            yield return null;
        }
        transform.localPosition = restPosition;
    }
}
