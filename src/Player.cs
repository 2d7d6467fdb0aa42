/*
 * Controls the player character: input either starts the run or makes it jump, physics steps keep
 * it moving sideways at a fixed speed and track ground contact, and trigger contacts collect
 * pickups, finish the stage or kill it. Animator flags, dust emitters and camera shake follow the
 * grounded and falling states. PlayManager, found by tag, is told when the run starts, when stars
 * are collected and when the stage ends.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    [SerializeField]
    private float moveSpeed = 4;
    [SerializeField]
    private float jumpForce = 8;

    [SerializeField]
    private bool isFlyingMode;

    private Rigidbody2D myRigidbody;
    private SpriteRenderer mySpriteRenderer;
    private Animator myAnimator;
    private bool isRunning;
    [SerializeField]
    private bool isGrounded;
    [SerializeField]
    private bool isFacingRight;

    [SerializeField]
    private Transform onSelfDestroyEmitter;
    [SerializeField]
    private Transform onOtherDestroyEmitter;
    [SerializeField]
    private Transform onLandDustEmitter;
    [SerializeField]
    private ParticleSystem runningDustEmitter;

    private PlayManager playManager;
    private RandomShake shaker;

    private PlayerSound myPlayerSound;

    public bool IsFlyingMode
    {
        get
        {
            return isFlyingMode;
        }
    }

    void Awake()
    {
        myRigidbody = GetComponent<Rigidbody2D>();
        mySpriteRenderer = GetComponent<SpriteRenderer>();
        myAnimator = GetComponent<Animator>();
        myPlayerSound = GetComponent<PlayerSound>();
        // Both lookups need objects tagged PlayManager and MainCamera; FixedUpdate checks shaker
        // for null before using it.
        playManager = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
        shaker = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<RandomShake>();
    }

    // Update is called once per frame
    void Update()
    {
        // Flying mode, once enabled by a pickup, stays on for the life of this object.
        if (isFlyingMode)
        {
            FlyMove();
        }
        else
        {
            RunMove();
        }
    }

    private void FlyMove()
    {
        // && binds tighter than ||, so any of a newly begun first touch, the Jump button or a left
        // mouse press counts.
        if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || (Input.GetButtonDown("Jump") || Input.GetMouseButtonDown(0)))
        {
            if(!playManager.IsPaused) {
                // The first input only starts running and the level timer; jumps begin with the
                // second.
                if(!isRunning) {
                    isRunning = true;
                    myAnimator.SetBool("IsRunning", true);
                    playManager.StartGame();
                } else {
                    myAnimator.SetBool("IsFlying", true);
                    // Unlike RunMove there is no grounded check, so the player can jump repeatedly
                    // in the air.
                    myRigidbody.velocity = new Vector2(myRigidbody.velocity.x, jumpForce);
                    myPlayerSound.JumpSound();
                }
            }
        }
    }

    private void RunMove()
    {
        if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || (Input.GetButtonDown("Jump") || Input.GetMouseButtonDown(0)))
        {
            // Input while airborne or paused is ignored, including the first one that would start
            // the run.
            if (isGrounded && !playManager.IsPaused)
            {
                if(!isRunning) {
                    isRunning = true;
                    myAnimator.SetBool("IsRunning", true);
                    playManager.StartGame();
                } else {
                    myRigidbody.velocity = new Vector2(myRigidbody.velocity.x, jumpForce);
                    myPlayerSound.JumpSound();
                }
            }
        }
    }

    /// <summary>
    /// Casts two rays 0.4 units down from points 0.75 units either side of the position; a hit on a
    /// layer 9 collider by either ray counts as grounded.
    /// </summary>
    private bool IsTouchingGroundLayer()
    {
        //raycasts down from player's feet
        Vector2 leftGroundRayOrigin = new Vector2(transform.position.x - 0.75f, transform.position.y);
        Vector2 rightGroundRayOrigin = new Vector2(transform.position.x + 0.75f, transform.position.y);
        RaycastHit2D leftRayHit = Physics2D.Raycast(leftGroundRayOrigin, Vector2.down, 0.4f);
        RaycastHit2D rightRayHit = Physics2D.Raycast(rightGroundRayOrigin, Vector2.down, 0.4f);

        bool didLeftRayHitGround = leftRayHit.collider != null ? leftRayHit.collider.gameObject.layer == 9 : false;
        bool didRightRayHitGround = rightRayHit.collider != null ? rightRayHit.collider.gameObject.layer == 9 : false;

        return didLeftRayHitGround || didRightRayHitGround;
    }

    void FixedUpdate()
    {
        bool touchingGroundLayer = IsTouchingGroundLayer();
        // Comparing with the animator flag makes this block run only on the step where contact
        // changes, so the landing dust and shake fire once per landing.
        if(myAnimator.GetBool("IsGrounded") != touchingGroundLayer)
        {
            isGrounded = touchingGroundLayer;
            myAnimator.SetBool("IsGrounded", touchingGroundLayer);
            if(touchingGroundLayer && isRunning)
            {
                Instantiate(onLandDustEmitter, transform.position, Quaternion.identity);
                if(shaker != null) {
                    shaker.PlayShake();
                }
            }
        }
        
        if(touchingGroundLayer && isRunning)
        {
            runningDustEmitter.Play();
        }
        else
        {
            runningDustEmitter.Stop();
        }

        if(myAnimator.GetBool("IsFalling") != IsFalling())
        {
            myAnimator.SetBool("IsFalling", IsFalling());
        }

        if(!isRunning)
        {
            return;
        }

        // Horizontal speed is overwritten every step while vertical speed is kept, so sideways
        // speed stays at moveSpeed, negated when facing left.
        float moveMeForWard = isFacingRight ? moveSpeed : moveSpeed * -1;
        myRigidbody.velocity = new Vector2(moveMeForWard, myRigidbody.velocity.y);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Layer 11 ends the run; 13 adds a star, 14 finishes the stage and 15 turns on flying,
        // each destroying the touched object with a burst emitter.
        if(collider.gameObject.layer == 11)
        {
            Dead();
            playManager.GameOver();
        }
        else if(collider.gameObject.layer == 13)
        {
            myPlayerSound.StarSound();
            Instantiate(onOtherDestroyEmitter, collider.transform.position, Quaternion.identity);
            Destroy(collider.gameObject);
            playManager.Stars++;
        }
        else if(collider.gameObject.layer == 14)
        {
            myPlayerSound.FishSound();
            myPlayerSound.FinishSound();
            Instantiate(onOtherDestroyEmitter, collider.transform.position, Quaternion.identity);
            Destroy(collider.gameObject);
            playManager.FinishStage();
        }
        else if(collider.gameObject.layer == 15)
        {
            myPlayerSound.FishSound();
            Instantiate(onOtherDestroyEmitter, collider.transform.position, Quaternion.identity);
            Destroy(collider.gameObject);
            EnableFlyingMode();
        }
    }

    public void EnableFlyingMode()
    {
        isFlyingMode = true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Touching a layer 10 collider reverses both the sprite and the direction FixedUpdate
        // moves in.
        if(collision.gameObject.layer == 10)
        {
            FlipSprite();
            isFacingRight = !isFacingRight;
        }
    }

    private void FlipSprite()
    {
        mySpriteRenderer.flipX = !mySpriteRenderer.flipX;
    }

    private bool IsFalling()
    {
        // A small threshold keeps tiny downward speeds from counting as falling.
        return myRigidbody.velocity.y < -0.1f;
    }

    public void Dead()
    {
        myPlayerSound.DeadSound();
        Instantiate(onSelfDestroyEmitter, transform.position, Quaternion.identity);
        // Unity destroys the object at the end of the frame, so PlayManager.GameOver, called right
        // after this, can still read IsFlyingMode from it.
        Destroy(gameObject);
    }

    public void SpringSound() {
        // Guarded against a missing PlayerSound component.
        if(myPlayerSound != null) {
            myPlayerSound.SpringSound();
        }
    }

    public void FinishSound() {
        if(myPlayerSound != null) {
            myPlayerSound.FinishSound();
        }
    }
}
