/*
 * While enabled, reloads the saved profile every two seconds and shows its available flying cats
 * as "x" plus the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyingCatsCounterController : MonoBehaviour {
    void OnEnable()
    {
        InvokeRepeating("UpdateValue", 0f, 2f);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateValue");
    }

    public void UpdateValue ()
    {
        GetComponentInChildren<Text>().text = "x" + ProfileController.LoadData().FlyingCatsAvailable;
    }
}
