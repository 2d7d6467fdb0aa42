/*
 * Plays an intro sound and then moves to the credits scene: Start sets the CREDITS state, which
 * runs this object's own handler, and that schedules LoadLevel after timeout seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroManager : MonoBehaviour
{
    [SerializeField]
    private float timeout = 1;
    [SerializeField]
    private AudioClip sound;
    private GameManager GM;
    private AudioManager AM;

    void Awake() {
        GM = GameManager.Instance;
        GM.OnStateChange += HandleOnStateChange;

        // Fetched in Awake so it is ready before the delayed PlaySound runs.
        AM = AudioManager.Instance;
    }

    void Start() {
        GM.SetGameState(GameState.CREDITS);
        Invoke("PlaySound", 0.2f);
    }

    void PlaySound() {
        AM.PlaySound(sound);
    }

    void HandleOnStateChange() {
        Invoke("LoadLevel", timeout);
    }

    void OnDestroy() {
        GM.OnStateChange -= HandleOnStateChange;
    }

    public void LoadLevel() {
        SceneManager.LoadScene("Credits");
        Destroy(gameObject);
    }
}
