/*
 * Builds the level-select grid from the saved profile. It creates one item for each stage index
 * from 1 to scenesNumber, numbers it and wires it to the scene's SelectionManager. Each item is
 * locked or unlocked from its stored Stage and shows that stage's stars.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelBoard : MonoBehaviour {
    [SerializeField] private GameObject levelItem;
    [SerializeField] private int scenesNumber;

    void Start()
    {
        Profile profile = ProfileController.LoadData();
        Build(profile.MyProgress);
    }

    void Build(Dictionary<int, Stage> stageList)
    {
        SelectionManager selectionManager = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SelectionManager>();
        // Indexes are 1-based because they are used directly as profile dictionary keys and as
        // button labels.
        for (int i = 1; i <= scenesNumber; i++)
        {
            GameObject newLevelItem = Object.Instantiate(levelItem);
            // Passing false keeps the prefab's local layout values instead of its world position,
            // so the item fits its UI parent.
            newLevelItem.transform.SetParent(this.transform, false);
            LevelButtonController newButton = newLevelItem.GetComponentInChildren<LevelButtonController>();
            newButton.StageIndex = i;
            newButton.SelectionManager = selectionManager;
            Text levelText = newLevelItem.GetComponentInChildren<Text>();
            levelText.text = i.ToString();
            StarsContainerController newStarContainerController = newLevelItem.GetComponentInChildren<StarsContainerController>();
            Stage s;
            if (stageList.TryGetValue(i, out s))
            {
                newLevelItem.transform.GetComponent<Button>().interactable = s.IsUnlocked();
                // This value is set before the container's Start runs, and Start reads it to
                // decide which stars to show.
                newStarContainerController.StarsCount = s.StarsCount();
            }
            else
            {
                // A stage with no profile entry is locked and shows no stars.
                newLevelItem.transform.GetComponent<Button>().interactable = false;
                newStarContainerController.StarsCount = 0;
            }

            // Stage 1 is always playable, overriding a stored lock or a missing entry.
            if (i == 1)
            {
                newLevelItem.transform.GetComponent<Button>().interactable = true;
            }
        }
        // After building, the board keeps its x and moves to y -999.
        this.transform.position = new Vector2(this.transform.position.x, -999);
    }
}
