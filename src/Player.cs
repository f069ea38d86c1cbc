using UnityEngine;
public class Player : MonoBehaviour
{
    public float speed = 5f;
    public float jumpSpeed = 10f;
    public float stompSpeed = 20f;
    public float wallSlideSpeed = 2f;
    public float wallJumpHorizontalSpeed = 5f;
    private bool isGrounded = true;
    private bool m_FacingRight = true;
    private bool isTouchingWall;
    private bool canDoubleJump;
    private int wallDirection;
    public int runDirection;

    public Animator playerAnimator;
    public GameObject HeadBubble;

    [Header("Projectile")]
    public GameObject[] projectilePrefabs;
    public Transform projectileSpawnPoint;
    public float projectileSpeed = 10f;
    public float fireRate = 0.2f;
    private float lastFireTime;
    Rigidbody2D rb;
    Collider2D collider;
    Collider2D stateCollider; // The collider whose contacts the state was last built from

    Vector3 networkPosition;

    // Variables to store swipe positions and track input
    private Vector2 startTouchPosition;
    private Vector2 endTouchPosition;
    private bool isSwiping;

    void Start()
    {
        Application.targetFrameRate = 60; // Force 60 FPS for all devices
        rb = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();
    }

    void Update()
    {
        playerAnimator.SetFloat("Speed", Mathf.Abs(runDirection));
        Move();
        Jump();
        Stomp();
        HandleSwipe();

        Projectile();
    }

    void Projectile() {
        // Projectile Logic
        if (Input.GetKey(KeyCode.I) && Time.time >= lastFireTime + fireRate)
        {
            ThrowProjectile();
        }
    }

    public void ThrowProjectile()
    {
        // An empty prefab array would make Random.Range(0, 0) give no valid index.
        if (projectilePrefabs.Length == 0)
        {
            return;  // No projectiles to throw
        }

        // Randomly select a projectile prefab
        int randomIndex = Random.Range(0, projectilePrefabs.Length);
        
        // Instantiate the projectile
        GameObject projectile = Instantiate(
            projectilePrefabs[randomIndex],
            transform.position + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.7f, -0.2f), 0),
            Quaternion.identity
        );

        // Determine direction based on player's facing direction
        Vector2 throwDirection = transform.localScale.x > 0 ? Vector2.right : Vector2.left;

        // Apply force to the projectile if it has a Rigidbody2D
        Rigidbody2D projectileRb = projectile.GetComponent<Rigidbody2D>();
        if (projectileRb != null)
        {
            // The speed varies by ±20% and inherits the player's velocity. With projectileSpeed 10
            // it is 8 to 12 plus the player's motion.
            projectileRb.velocity = throwDirection * (projectileSpeed + Random.Range(projectileSpeed / -5f, projectileSpeed / 5f)) + GetComponent<Rigidbody2D>().velocity;
        }
        else
        {
            Debug.LogWarning("Projectile prefab must have a Rigidbody2D component.");
        }

        // The cooldown starts only after a throw, whether it came from the key or an outside call.
        lastFireTime = Time.time;  // Update last fire time

        // Clean-up: destroy projectile after some time
        Destroy(projectile, 2f);  // Destroys the projectile after 2 seconds
    }

    void Move()
    {
        // Keyboard input for horizontal movement
        if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.A)) {
            // This is read only on key press, so runDirection stays set after release. Holding
            // both A and D gives 0.
            runDirection = (int)Input.GetAxisRaw("Horizontal");
        }

        // Handle wall interactions
        if (isTouchingWall) {
            // Running into the wall the player touches is cancelled.
            if ((runDirection > 0 && wallDirection == 1) || (runDirection < 0 && wallDirection == -1)) {
                runDirection = 0;
            }
        }

        // Only the horizontal speed is set, so gravity and jumps keep the vertical speed.
        rb.velocity = new Vector2(runDirection * speed, rb.velocity.y);

        // Wall sliding
        if (isTouchingWall && !isGrounded && rb.velocity.y < 0) {
            rb.velocity = new Vector2(rb.velocity.x, -wallSlideSpeed);
        }

        // Flip player for facing left or right
        if (runDirection > 0 && !m_FacingRight) {
            Flip();
        }
        else if (runDirection < 0 && m_FacingRight) {
            Flip();
        }
    }
    void Flip()
    {
        m_FacingRight = !m_FacingRight;
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;

        // The head bubble is mirrored together with the body on every flip.
        Vector3 headScale = HeadBubble.transform.localScale;
        headScale.x *= -1;
        HeadBubble.transform.localScale = headScale;
    }

    void Jump()
    {
        // Keyboard input for jump
        if (Input.GetKeyDown(KeyCode.Space))
        {
            PerformJump();
        }
    }

    void Stomp()
    {
        // Keyboard input for stomping
        if (Input.GetAxisRaw("Vertical") < 0)
        {
            PerformStomp();
        }
    }

    void PerformJump()
    {
        // A ground jump takes priority over a wall jump. With neither, nothing happens.
        if (isGrounded) {
            rb.velocity = new Vector2(rb.velocity.x, jumpSpeed);
            playerAnimator.SetBool("isJumping", true);
            isGrounded = false;
        }
        else if (isTouchingWall) {
            // After a wall jump the player keeps running away from the wall, e.g. wallDirection 1
            // gives -1, and the push goes that way.
            runDirection = wallDirection*-1;
            rb.velocity = new Vector2(runDirection * wallJumpHorizontalSpeed, jumpSpeed);
            playerAnimator.SetBool("isJumping", true);
            playerAnimator.SetBool("isOnWall", false);
            canDoubleJump = false;
            isTouchingWall = false;
            wallDirection = 0;
        }
    }

    void PerformStomp()
    {
        // Horizontal running stops during a stomp, though current horizontal speed is kept this
        // frame.
        runDirection = 0;
        rb.velocity = new Vector2(rb.velocity.x, -stompSpeed);
    }

    void HandleSwipe()
    {
        // Detect swipe using touch
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                startTouchPosition = touch.position;
                isSwiping = true;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                endTouchPosition = touch.position;
                if (isSwiping)
                {
                    ProcessSwipe(endTouchPosition - startTouchPosition);
                    isSwiping = false;
                }
            }
        }

        // Detect swipe using mouse for testing in the editor
        if (Input.GetMouseButtonDown(0))
        {
            startTouchPosition = Input.mousePosition;
            isSwiping = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            endTouchPosition = Input.mousePosition;
            if (isSwiping)
            {
                ProcessSwipe(endTouchPosition - startTouchPosition);
                isSwiping = false;
            }
        }
    }

    void ProcessSwipe(Vector2 swipeDelta)
    {
        // Determine if the swipe was more horizontal or vertical
        if (Mathf.Abs(swipeDelta.x) > Mathf.Abs(swipeDelta.y))
        {
            // Horizontal swipe
            if (swipeDelta.x > 0)
            {
                runDirection = 1;  // Move right
            }
            else
            {
                runDirection = -1;  // Move left
            }
        }
        else
        {
            // Vertical swipe
            if (swipeDelta.y > 0)
            {
                PerformJump();  // Swipe up to jump
            }
            else
            {
                PerformStomp();  // Swipe down to stomp
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision) {
        UpdateCollisionState(collision);
    }

    void OnCollisionExit2D(Collision2D collision) {
        // Leaving another collider, e.g. a wall while standing on the ground, keeps the state.
        if (collision.collider == stateCollider) {
            UpdateCollisionState(collision);
        }
    }

    void OnCollisionStay2D(Collision2D collision) {
        UpdateCollisionState(collision);
    }

    /// <summary>
    /// Each call rebuilds the state from this one collision's contacts and overwrites the
    /// result.
    /// </summary>
    void UpdateCollisionState(Collision2D collision) {
        stateCollider = collision.collider;
        bool touchingGround = false;
        bool touchingWall = false;

        foreach (ContactPoint2D contact in collision.contacts) {
            // A normal within 60 degrees of straight up counts as ground, because cos 60° is 0.5.
            if (Vector2.Dot(contact.normal, Vector2.up) > 0.5f) {
                touchingGround = true;
            } else if (Mathf.Abs(Vector2.Dot(contact.normal, Vector2.right)) > 0.5f) {
                touchingWall = true;
                // A normal pointing right means the wall is on the left, which gives -1.
                wallDirection = Vector2.Dot(contact.normal, Vector2.right) > 0 ? -1 : 1;
            }
        }

        isGrounded = touchingGround;
        // When a contact is also ground, the player is grounded and not on a wall.
        isTouchingWall = touchingWall && !touchingGround;
        playerAnimator.SetBool("isOnWall", isTouchingWall);
        playerAnimator.SetBool("isJumping", !isGrounded);
    }
}
