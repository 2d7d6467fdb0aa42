/*
 * Shows the profile's timeleft seconds as minutes and zero-padded seconds, refreshed every half
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

public class LivesTimeCounterController : MonoBehaviour {
    private Text timeleft;

    void Start()
    {
        timeleft = GetComponent<Text>();
        InvokeRepeating("UpdateTimer", 0f, 0.5f);
    }

    void OnEnable()
    {
        InvokeRepeating("UpdateTimer", 0f, 0.5f);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateTimer");
    }

    public void UpdateTimer()
    {
        int time = ProfileController.LoadData().timeleft;
        int minutes = time / 60;
        int seconds = time % 60;
        // Single-digit seconds get a leading zero: 125 seconds gives 2 minutes and 5 seconds,
        // shown as 2:05.
        string secondsString = (seconds > 9 ? string.Empty : "0") + seconds.ToString();
        timeleft.text = string.Format("{0}:{1}", minutes, secondsString);
    }
}
