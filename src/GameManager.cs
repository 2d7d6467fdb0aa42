/*
 * Holds the current game state and selected level in one object that survives scene loads, and
 * announces each change; scene managers subscribe in Awake, call SetGameState, and react by
 * reading gameState in their handlers.
 */
using UnityEngine;

public delegate void OnStateChangeHandler();

public class GameManager : MonoBehaviour
{
    public int levelSelected;

    public event OnStateChangeHandler OnStateChange;

    public GameState gameState { get; private set; }

    private static GameManager _instance;

    public static GameManager Instance {
        get {
            if(_instance == null) {
                GameObject go = new GameObject("GameManagerObject");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<GameManager>();
            }

            return _instance;
        }
    }

    GameManager() {

    }

    public void NextLevel() {
        // Advances by one, so level 3 becomes 4, and raises PLAY so the play handler loads that
        // level's scene.
        SetGameState(GameState.PLAY, levelSelected + 1);
    }

    public void SetGameState(GameState state) {
        gameState = state;
        OnStateChange();
    }

    public void SetGameState(GameState state, int levelSelected) {
        this.levelSelected = levelSelected;
        gameState = state;
        OnStateChange();
    }

    public void OnApplicationQuit() {
        _instance = null;
    }
}
