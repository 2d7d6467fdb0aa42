/*
 * On Start, activates the first StarsCount of three star objects and hides the rest, so stars
 * needs at least three entries; for example, a count of 2 shows stars 0 and 1.
 */
using UnityEngine;

public class StarsContainerController : MonoBehaviour {
    [SerializeField] private GameObject[] stars;
    
    private int starsCount;

	void Start () {
		for (int i = 0; i < 3; i++)
        {
            stars[i].SetActive(i < starsCount);
        }
	}

    public int StarsCount
    {
        set { starsCount = value; }
        get { return starsCount; }
    }
    
}
