/*
 * Loads the stage at StageIndex through its SelectionManager when the profile allows play;
 * LevelBoard assigns both properties after creating the button.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class LevelButtonController : MonoBehaviour {
    private SelectionManager selectionManager;
    private int stageIndex;
    private Profile myProfile;

    void Awake() {
        // The profile is read once here, so GoToStage decides with the data as it stood when the
        // button woke.
        myProfile = ProfileController.LoadData();
    }

    public void GoToStage()
    {
        if (myProfile.CanPlay())
        {
            selectionManager.LoadLevel(stageIndex);
        }
    }

    public int StageIndex
    {
        set { stageIndex = value; }
        get { return stageIndex; }
    }

    public SelectionManager SelectionManager
    {
        set { selectionManager = value; }
        get { return selectionManager; }
    }
}
