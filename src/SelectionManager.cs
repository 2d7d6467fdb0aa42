/*
 * Plays the menu music and passes button choices to the GameManager singleton as state changes.
 * When GameManager broadcasts a change through OnStateChange, this loads the matching scene.
 * LoadLevel also sends a levelLoaded analytics event with profile statistics.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class SelectionManager : MonoBehaviour
{
    [SerializeField] private GameObject premiumFeaturesModal;
    [SerializeField] private AudioClip mainMenuMusic;
    [SerializeField] private AudioClip clickSound;
    private AudioManager AM;
    private GameManager GM;

    void Awake()
    {
        GM = GameManager.Instance;
        // Removed again in OnDestroy, so GameManager does not keep calling this handler after the
        // scene's instance is destroyed.
        GM.OnStateChange += HandleOnStateChange;

        AM = AudioManager.Instance;
        AM.PlayMusic(mainMenuMusic);

        if (premiumFeaturesModal != null)
        {
            // Flips the modal from its state in the scene, so a modal saved as active starts
            // hidden and one saved as hidden starts shown.
            premiumFeaturesModal.SetActive(!premiumFeaturesModal.activeSelf);
        }
    }

    void HandleOnStateChange()
    {
        switch (GM.gameState)
        {
            case GameState.PLAY:
            // The scene name is "Level" plus the selected number, so level 3 loads "Level3".
            string levelName = GM.levelSelected.ToString();
            SceneManager.LoadScene("Level" + levelName);
            break;

            case GameState.MAIN_MENU:
            SceneManager.LoadScene("Menu");
            break;

            case GameState.STORE:
            SceneManager.LoadScene("Store");
            break;
        }
    }

    void OnDestroy()
    {
        GM.OnStateChange -= HandleOnStateChange;
    }

    public void LoadLevel(int level)
    {
        AM.PlaySound(clickSound);
        // levelSelected must be set before SetGameState, because the PLAY handler reads it to
        // choose the scene.
        GM.levelSelected = level;
        GM.SetGameState(GameState.PLAY);
        // Analytics is sent after the state change and carries the level, the unlimited-lives
        // flag, the remaining lives and the stored stage count.
        Profile data = ProfileController.LoadData();
        string eventName = "levelLoaded";
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("level", level);
        dict.Add("hasUnlimitedLives", data.HasUnlimitedLives);
        dict.Add("lives", data.LivesRemaining);
        dict.Add("stagesOnProfile", data.MyProgress.Keys.Count);
        Analytics.CustomEvent(eventName, dict);
    }

    public void GoToMainMenu()
    {
        AM.PlaySound(clickSound);
        GM.SetGameState(GameState.MAIN_MENU);
    }

    public void GoToStore()
    {
        AM.PlaySound(clickSound);
        GM.SetGameState(GameState.STORE);
    }

    public void ToggleLivesModal()
    {
        // The modal toggles only for profiles without unlimited lives.
        if (premiumFeaturesModal != null && !ProfileController.LoadData().HasUnlimitedLives)
        {
            premiumFeaturesModal.SetActive(!premiumFeaturesModal.activeSelf);
        }
    }
}
