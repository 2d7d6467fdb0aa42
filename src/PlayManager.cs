/*
 * Runs one level: on load it consumes a life or sends the player back to the menu, counts a time
 * limit down once the Player reports its first input, and ends the run by timeout, death or
 * reaching the finish. Game over logs an analytics event and reloads the scene after retryTimeout;
 * finishing saves the stage result and shows the finish dialog. Scene changes go through
 * GameManager states, which HandleOnStateChange turns into scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class PlayManager : MonoBehaviour
{
    [SerializeField]
    private int stars;

    [SerializeField]
    private float timeLimit = 10;
    private float timeleft;

    [SerializeField]
    private float retryTimeout = 2;

    [SerializeField]
    private Transform timeText;
    [SerializeField]
    private Transform canvas;
    [SerializeField]
    private Transform finishDialog;

    private bool hasGameStarted;
    private GameObject player;
    [SerializeField]
    private bool isFlyingCatAllowed = true;

    private bool isPaused;

    // Audio
    [SerializeField]
    private AudioClip gameMusic;

    [SerializeField]
    private AudioClip clickSound;

    private AudioManager AM;

    private GameManager GM;

    void Awake() {
        GM = GameManager.Instance;
        GM.OnStateChange += HandleOnStateChange;

        AM = AudioManager.Instance;
        AM.PlayMusic(gameMusic);

        // Runs on every scene load, including each Restart, so every attempt costs one life.
        VerifyIfCanPlay();
    }

    // Start is called before the first frame update
    void Start()
    {
        stars = 0;
        timeleft = timeLimit;
        UpdateTimeText();
        player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
        // The countdown is held until StartGame, which Player calls on its first input.
        if(!hasGameStarted)
        {
            return;
        }
        timeleft = timeleft - Time.deltaTime;
        UpdateTimeText();
        // Time running out kills the Player and ends the run; GameOver clears hasGameStarted, so
        // this fires only once.
        if(timeleft < 0)
        {
            player.GetComponent<Player>().Dead();
            GameOver();
        }
    }

    private void HandleOnStateChange() {
        switch(GM.gameState) {
            case GameState.PLAY:
                string levelIdx = GM.levelSelected.ToString();

                // With levelSelected 4 this loads Level4 if that scene is in the build, otherwise
                // End.
                if(Application.CanStreamedLevelBeLoaded("Level" + levelIdx)) {
                    SceneManager.LoadScene("Level" + levelIdx);
                } else {
                    SceneManager.LoadScene("End");
                }

                break;
            case GameState.MAIN_MENU:
                SceneManager.LoadScene("Menu");
                break;
        }
    }

    void OnDestroy() {
        GM.OnStateChange -= HandleOnStateChange;
    }

    private void UpdateTimeText()
    {
        // Rounds up, so 2.3 seconds left shows 3.
        timeText.GetComponentInChildren<UnityEngine.UI.Text>().text = Mathf.Ceil(timeleft).ToString();
    }

    private void RestartPause() {
        if(isPaused) {
            TogglePause();
        }
    }

    private void VerifyIfCanPlay() {
        
        // CanPlay first adds any lives regenerated since the last save, then checks that at least
        // one is left.
        if(!ProfileController.LoadData().CanPlay()) {
            GoToMenu();
        } else {
            Profile profile = ProfileController.LoadData();
            profile.RemoveALife();
            ProfileController.SaveData(profile);
        }
    }

    public void GameOver()
    {
        string eventName = "gameOver";

        var eventData = new Dictionary < string, object > ();

        eventData.Add("timeLeft", timeleft);
        eventData.Add("level", GM.levelSelected);
        eventData.Add("stars", stars);
        eventData.Add("usingFlyingCat", player.GetComponent<Player>().IsFlyingMode);

        Analytics.CustomEvent(eventName, eventData);
        
        hasGameStarted = false;
        Invoke("Restart", retryTimeout);
    }

    public void GoToNextStage(){
        GM.NextLevel();
    }

    public void Restart()
    {
        AM.PlaySound(clickSound);
        RestartPause();

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void StartGame()
    {
        hasGameStarted = true;
    }

    public void FinishStage()
    {
        // Stars and the unlocked next stage go into the cached profile; AddOneLife then adds a
        // life, capped at the profile maximum, before saving.
        Profile profile = ProfileController.LoadData();

        profile.ClearStage(GM.levelSelected, stars);
        profile.AddOneLife();

        ProfileController.SaveData(profile);

        Instantiate(finishDialog, canvas, false);
        hasGameStarted = false;
        Destroy(player.gameObject);
    }

    public void TogglePause() {
        isPaused = !isPaused;
        // Flips the time scale between 1 and 0; Time.timeScale is global and outlives scene loads,
        // which is why Restart and GoToMenu call RestartPause first.
        Time.timeScale = 1 - Time.timeScale;
    }

    public void GoToMenu() {
        RestartPause();
        AM.PlaySound(clickSound);
        GM.SetGameState(GameState.MAIN_MENU);
    }

    public int Stars
    {
        get { return stars; }
        set { stars = value; }
    }

    public bool IsPaused
    {
        get { return isPaused; }
        private set { }
    }

    public bool HasGameStarted
    {
        get { return hasGameStarted; }
    }

    public bool IsFlyingCatAllowed
    {
        get { return isFlyingCatAllowed; }
    }
}
