/*
 * Launches the player upward a quarter second after they touch the spring, unless they leave
 * first.
 */
using UnityEngine;

public class SpringController : MonoBehaviour {
    [SerializeField] float jumpForce = 20.0f;
    private Animator myAnimator;
    private bool isJumping;
    private Rigidbody2D playerBody;

    void Awake()
    {
        myAnimator = this.GetComponent<Animator>();
    }

    void OnCollisionEnter2D(Collision2D other) {
        if (!isJumping && other.gameObject.tag == "Player")
        {
            // The flag blocks retriggering while the player stays in contact; exiting clears it.
            isJumping = true;
            myAnimator.SetBool("IsJumping", true);
            playerBody = other.gameObject.GetComponent<Rigidbody2D>();
            Invoke("ThrowPlayer", 0.25f);
        }
    }

    void OnCollisionExit2D(Collision2D other) {
        if (other.gameObject.tag == "Player")
        {
            isJumping = false;
            myAnimator.SetBool("IsJumping", false);
            // Cancels every pending invoke on this component, so a player who leaves within 0.25
            // seconds is not thrown.
            this.CancelInvoke();
        }
    }

    private void ThrowPlayer()
    {
        // Keeps the player's horizontal speed and sets the vertical speed to jumpForce.
        playerBody.velocity = new Vector2 (playerBody.velocity.x, jumpForce);
        playerBody.gameObject.GetComponent<Player>().SpringSound();
    }
}
