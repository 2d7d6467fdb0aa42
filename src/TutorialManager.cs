/*
 * Runs the tutorial. Each frame it polls five triggers, and the first time a trigger reports the
 * player inside, it shows that trigger's message in the dialog box and toggles the play manager's
 * pause. The Done flags let each message appear at most once, even if the player enters the
 * trigger again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {
    private string[] messages;

    [SerializeField] private TutorialTrigger trigger1;
    [SerializeField] private TutorialTrigger trigger2;
    [SerializeField] private TutorialTrigger trigger3;
    [SerializeField] private TutorialTrigger trigger4;
    [SerializeField] private TutorialTrigger trigger5;
    [SerializeField] private Transform dialogBox;

    private bool trigger1Done;
    private bool trigger2Done;
    private bool trigger3Done;
    private bool trigger4Done;
    private bool trigger5Done;

    private PlayManager playManager;

    void Start () {
        playManager = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
        // Index n holds the message for trigger n+1, matching the ShowInstruction calls in Update.
        messages = new string[] {
            "The cat runs alone. Tap to start the run!",
            "Tap again to jump",
            "If the cat collides, it will run to the other side",
            "All levels have 3 stars, find'em all!",
            "If you run out of time, you'll have to start again"
        };
    }

    void Update () {
        // The checks run in order every frame, so if several triggers fire in the same frame, the
        // last one's message is the one left in the box.
        if (trigger1.IsTriggered && !trigger1Done)
        {
            trigger1Done = true;
            ShowInstruction(0);
        }

        if (trigger2.IsTriggered && !trigger2Done)
        {
            trigger2Done = true;
            ShowInstruction(1);
        }

        if (trigger3.IsTriggered && !trigger3Done)
        {
            trigger3Done = true;
            ShowInstruction(2);
        }

        if (trigger4.IsTriggered && !trigger4Done)
        {
            trigger4Done = true;
            ShowInstruction(3);
        }

        if (trigger5.IsTriggered && !trigger5Done)
        {
            trigger5Done = true;
            ShowInstruction(4);
        }
    }

    private void ShowInstruction(int step)
    {
        dialogBox.gameObject.SetActive(true);
        dialogBox.GetComponentInChildren<Text>().text = messages[step];
        // This flips pause rather than setting it, so the game resumes only when something toggles
        // it again.
        playManager.TogglePause();
    }
}
