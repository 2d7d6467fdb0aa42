/*
 * While enabled, refreshes the lives label once a second from a freshly loaded profile, whose
 * RecalculateRemainingLives supplies the number.
 */
using UnityEngine;
using UnityEngine.UI;

public class LivesCounterController : MonoBehaviour {

    void OnEnable()
    {
        InvokeRepeating("UpdateLives", 0f, 1f);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateLives");
    }

    public void UpdateLives ()
    {
        GetComponentInChildren<Text>().text = "x" + ProfileController.LoadData().RecalculateRemainingLives();
    }
}
