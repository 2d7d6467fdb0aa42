/*
 * Reports whether the player is inside this trigger area; TutorialManager polls IsTriggered.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour {
    [SerializeField] private bool isTriggered;

    void Update () {
    }

    void OnTriggerEnter2D (Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // Only objects tagged Player set or clear the flag, and leaving resets it to false.
            isTriggered = true;
        }
    }

    void OnTriggerExit2D (Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            isTriggered = false;
        }
    }

    public bool IsTriggered
    {
        get { return isTriggered; }
        set { isTriggered = value; }
    }
}
