/*
 * Asks the play manager to flip its paused state, then shows the pause menu while paused and swaps
 * this button's sprite to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseButton : MonoBehaviour {
    [SerializeField] private Sprite pauseSprite;
    [SerializeField] private Sprite playSprite;
    [SerializeField] private GameObject pauseMenu;
    private PlayManager playManager;
    private Image myImage;

    void Awake()
    {
        playManager = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
        myImage = GetComponent<Image>();
        // The menu starts in step with the manager's current state.
        pauseMenu.SetActive(playManager.IsPaused);
    }

    public void TogglePause () {
        playManager.TogglePause();
        pauseMenu.SetActive(playManager.IsPaused);
        // While paused the button shows the play sprite; otherwise it shows the pause sprite.
        myImage.sprite = (playManager.IsPaused) ? playSprite : pauseSprite;
    }
}
