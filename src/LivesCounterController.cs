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
        Text daText = GetComponentInChildren<Text>();
        daText.text = "x" + ProfileController.LoadData().RecalculateRemainingLives();
    }
}
