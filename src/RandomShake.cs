/*
 * Shakes the main camera with random offsets that shrink to zero over duration. Each frame removes
 * the previous offset before adding a new one, so camera movement from other scripts is kept.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomShake : MonoBehaviour
{
    [SerializeField]
    float duration = .5f;
    [SerializeField]
    float magnitude = 0.1f;
    private Vector3 shakeOffset;

    IEnumerator Shake() {
        float elapsed = 0.0f;

        while (elapsed < duration) {
            elapsed += Time.deltaTime;          

            Vector3 originalCamPos = Camera.main.transform.position - shakeOffset;

            float percentComplete = elapsed / duration;         
            // Halfway through a 0.5 second shake the damper is 0.5, so each axis moves by at most
            // 0.05.
            float damper = 1.0f - Mathf.Clamp(percentComplete, -10f, 10f);

            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            
            x *= magnitude * damper;
            y *= magnitude * damper;
            shakeOffset = new Vector3(x, y, 0);

            Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            yield return null;
        }

        Camera.main.transform.position -= shakeOffset;
        shakeOffset = Vector3.zero;
    }

    public void PlayShake() {
        // Stopping keeps the last offset in shakeOffset, which the new run subtracts on its first
        // frame.
        StopAllCoroutines();
        StartCoroutine("Shake");
    }
}
