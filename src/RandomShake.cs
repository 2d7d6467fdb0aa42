using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomShake : MonoBehaviour
{
    [SerializeField]
    float duration = .5f;
    [SerializeField]
    float magnitude = 0.1f;

    IEnumerator Shake() {
        float elapsed = 0.0f;

        while (elapsed < duration) {
            elapsed += Time.deltaTime;          

            Vector3 originalCamPos = Camera.main.transform.position;

            float percentComplete = elapsed / duration;         
            float damper = 1.0f - Mathf.Clamp(percentComplete, -10f, 10f);

            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            
            x *= magnitude * damper;
            y *= magnitude * damper;

            Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            yield return null;
        }
    }

    public void PlayShake() {
        StopAllCoroutines();
        StartCoroutine("Shake");
    }
}
