/*
 * Deactivates its own game object when OkButtonClick is called.
 */
using UnityEngine;

public class TutorialOkButton : MonoBehaviour {
    public void OkButtonClick()
    {
        this.gameObject.SetActive(false);
    }
}
