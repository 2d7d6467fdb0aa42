/*
 * Each physics step reloads the profile and disables the button once the profile has unlimited
 * lives; nothing here enables it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlimitedLivesButtonStore : MonoBehaviour {

    private Button daButton;

    void Start()
    {
        daButton = GetComponent<Button>();
    }

    void FixedUpdate () {
        Profile daData = ProfileController.LoadData();
        if (daData.HasUnlimitedLives)
        {
            daButton.interactable = false;
        }
    }
}
