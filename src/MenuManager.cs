/*
 * Drives the main menu and its sub-screens: button methods play a click and set a game state, and
 * the state-change handler turns that state into a scene load. On Awake it starts the menu music
 * and sends an analytics event describing the scene and the saved profile. It also resets the
 * profile behind a confirmation panel and turns a completed purchase into unlimited lives on the
 * saved profile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class MenuManager : MonoBehaviour
{
    [SerializeField]
    private AudioClip mainMenuMusic;
    [SerializeField]
    private AudioClip clickSound;
    [SerializeField]
    private GameObject confirmation;

    private AudioManager AM;
    private GameManager GM;

    void Awake() {
        GM = GameManager.Instance;
        GM.OnStateChange += HandleOnStateChange;

        AM = AudioManager.Instance;
        AM.PlayMusic(mainMenuMusic);

        // LoadData returns the cached profile after the first load, so this is the same object
        // other scripts read and save.
        Profile profile = ProfileController.LoadData();

        string eventName = "sceneLoad";

        var eventData = new Dictionary < string, object > ();

        eventData.Add("sceneName", SceneManager.GetActiveScene().name);
        eventData.Add("sceneNumber", SceneManager.GetActiveScene().buildIndex);

        eventData.Add("hasUnlimitedLives", profile.HasUnlimitedLives);
        eventData.Add("lives", profile.LivesRemaining);
        eventData.Add("flyingCats", profile.FlyingCatsAvailable);
        eventData.Add("stagesOnProfile", profile.MyProgress.Keys.Count);

        Analytics.CustomEvent(eventName, eventData);
    }

    void HandleOnStateChange() {
        // States without a case here, such as PLAY or CREDITS, load nothing from this handler.
        switch(GM.gameState) {
            case GameState.MAIN_MENU:
                SceneManager.LoadScene("Menu");
                break;
            case GameState.SELECTION:
                SceneManager.LoadScene("Selection");
                break;
            case GameState.SETTINGS:
                SceneManager.LoadScene("Settings");
                break;
            case GameState.STORE:
                SceneManager.LoadScene("Store");
                break;

        }
    }

    void OnDestroy() {
        GM.OnStateChange -= HandleOnStateChange;
    }

    public void GoToMainMenu() {
        AM.PlaySound(clickSound);
        // Setting MAIN_MENU while already on the menu reloads the Menu scene.
        GM.SetGameState(GameState.MAIN_MENU);
    }

    public void GoToSelection() {
        AM.PlaySound(clickSound);
        GM.SetGameState(GameState.SELECTION);
    }

    public void GoToSettings() {
        AM.PlaySound(clickSound);
        GM.SetGameState(GameState.SETTINGS);
    }

    public void GoToStore() {
        AM.PlaySound(clickSound);
        GM.SetGameState(GameState.STORE);
    }

    public void ToggleConfirmation() {
        // Does nothing when no confirmation object is assigned.
        if(confirmation) {
            confirmation.SetActive(!confirmation.activeSelf);
        }
    }

    public void DropProfile() {
        // RenewData replaces both the file and the cached profile, so the reload below reports
        // fresh default values.
        ProfileController.RenewData();
        ToggleConfirmation();

        Profile profile = ProfileController.LoadData();

        string eventName = "profileRestarted";

        var eventData = new Dictionary < string, object > ();

        eventData.Add("hasUnlimitedLives", profile.HasUnlimitedLives);
        eventData.Add("lives", profile.LivesRemaining);
        eventData.Add("flyingCats", profile.FlyingCatsAvailable);
        eventData.Add("stagesOnProfile", profile.MyProgress.Keys.Count);

        Analytics.CustomEvent(eventName, eventData);
    }

    public void Quit() {
        Application.Quit();
    }

    /// <summary>
    /// Receives the completed purchase, logs its product id and receipt, marks the cached profile
    /// as having unlimited lives and writes it to disk.
    /// </summary>
    public void BuyUnlimited(PurchaseEventArgs e) {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);

        Profile profile = ProfileController.LoadData();

        profile.ActiveUnlimitedLives();

        ProfileController.SaveData(profile);
    }
}
