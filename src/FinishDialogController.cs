/*
 * Fills the end-of-stage dialog with the play manager's star count and forwards the retry and next
 * buttons to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishDialogController : MonoBehaviour
{
    [SerializeField] private Transform starCountText;
    [SerializeField] private Transform confetti;
    private PlayManager playManager;

    void Start()
    {
        // The manager is found by tag once here, and both button actions depend on it.
        playManager = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
        int starCount = playManager.Stars;
        starCountText.GetComponent<Text>().text = "x" + starCount;
        // Confetti shows only for a full three-star result.
        confetti.gameObject.SetActive(starCount == 3);
    }

    public void RetryAction ()
    {
        playManager.Restart();
    }

    public void NextAction ()
    {
        playManager.GoToNextStage();
    }
}
