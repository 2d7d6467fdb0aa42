/*
 * Shows the credits scene for a fixed time, then loads the menu: Start sets the MAIN_MENU state,
 * which runs this object's own handler, and that schedules LoadLevel after timeout seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsManager : MonoBehaviour
{
    private GameManager GM;

    [SerializeField]
    private float timeout = 2;

    void Awake() {
        GM = GameManager.Instance;

        GM.OnStateChange += HandleOnStateChange;
    }

    void Start() {
        GM.SetGameState(GameState.MAIN_MENU);
    }

    void HandleOnStateChange() {
        Invoke("LoadLevel", timeout);
    }

    void OnDestroy() {
        GM.OnStateChange -= HandleOnStateChange;
    }

    public void LoadLevel() {
        SceneManager.LoadScene("Menu");
        Destroy(gameObject);
    }
}
