/*
 * Component with empty Start and Update bodies; it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

public class PremiumFeaturesDialog : MonoBehaviour {
    void Start () {
    }

    void Update () {
    }
}
