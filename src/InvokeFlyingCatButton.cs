/*
 * Shows a button for using a flying cat before the run starts. Pressing it puts the player in
 * flying mode and spends one cat from the saved profile. If the run starts first, the button is
 * hidden instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvokeFlyingCatButton : MonoBehaviour {
    private PlayManager playManager;
    private bool isInvalid;
    private Animator myAnimator;

    void Start()
    {
        Profile data = ProfileController.LoadData();
        // This hides the button when the profile cannot invoke a cat, but Start keeps running, so
        // the play manager lookup below still happens.
        this.gameObject.SetActive(data.CanInvokeFlyingCat());
        playManager = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
        if (!playManager.IsFlyingCatAllowed)
        {
            this.gameObject.SetActive(false);
            return;
        }
        myAnimator = this.GetComponent<Animator>();
        myAnimator.SetBool("Hidden", false);
        isInvalid = false;
    }

    void FixedUpdate()
    {
        // Once the run starts, the hide animation plays and HideButton deactivates the object a
        // second later, which sets isInvalid and ends this branch.
        if (playManager.HasGameStarted && !isInvalid)
        {
            myAnimator.SetBool("Hidden", true);
            Invoke("HideButton", 1f);
        }
    }

    public void HideButton()
    {
        isInvalid = true;
        this.gameObject.SetActive(false);
    }

    public void UseFlyingCat()
    {
        if (isInvalid)
        {
            return;
        }
        // Set before anything else, so a second press does nothing.
        isInvalid = true;
        Player playerScript = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        playerScript.EnableFlyingMode();
        myAnimator.SetBool("Hidden", true);
        // The profile is loaded, decremented by one cat and saved back.
        Profile data = ProfileController.LoadData();
        data.RemoveFlyingCat();
        ProfileController.SaveData(data);
    }
}
