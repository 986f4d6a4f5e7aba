using UnityEngine;

public class playerController : MonoBehaviour
{

    [Header("Camera Controller")]
    public float sensX = 250f;
    public float sensY = 200f;
    /// <summary>
    /// Scales sensitivity to degrees: 250 * 0.01 gives 2.5 degrees per unit of Mouse X.
    /// </summary>
    float sensMultiplier = 0.01f;
    public Transform cam;
    float mouseX;
    float mouseY;
    float xRotation;
    float yRotation;

    //movement vars
    [Header("Movement")]
    public float moveSpeed = 6f;
    public float moveMultiplier = 10f;
    public float groundDrag = 6f;

    [Header("Sprinting")]
    public float walkSpeed = 4f;
    public float sprintSpeed = 6f;
    public float acceleration = 10f;

    [Header("Jumping / Gravity")]
    public float jumpForce = 5f;
    public float airDrag = 2f;
    public float airMultiplier = 0.4f;
    float groundDistance = 1.4f;
    int playerHeight = 3;


    //keybindings
    [Header("Keybinds")]
    public KeyCode jumpKey = KeyCode.Space;
    public KeyCode sprintKey = KeyCode.LeftShift;
    public KeyCode crouchKey = KeyCode.C;


    //movement references
    float moveHorizontal;
    float moveVertical;
    Vector3 moveDir;
    public Rigidbody rb;
    public Transform orientation;
    public Transform groundCheck;
    bool isGrounded;

    //slope stuff
    [Header("Slopes")]
    RaycastHit slopeHit;
    Vector3 slopeMoveDir;


    [Header("Misc")]
    [SerializeField] LayerMask groundLayer;


    private bool onSlope()
    {
        // Integer division: playerHeight 3 / 2 is 1, so the ray reaches 1.5 units down.
        if (Physics.Raycast(transform.position, Vector3.down, out slopeHit, (playerHeight / 2) + 0.5f))
        {
            // Exact comparison: any normal not precisely up counts as a slope.
            if (slopeHit.normal != Vector3.up) // we are on a slope!
            {
                return true;
            }
            else // the slope we are on is facing straight up
            {
                return false;
            }
        }
        else //we are NOT on a slope (no object beneath us -> maid player fell, etc)
        {
            return false;
        }
    }

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// Ground check runs first so speed, drag and jump all use this frame's value.
    /// </summary>
    private void Update()
    {
        //ground check
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundLayer);

        //player input & camera controls
        playerInput();

        //speed & Drag control for the player
        controlSpeed();
        controlDrag();

        //moving the camera/orientation to where the player is supposed to be looking.
        cam.transform.localRotation = Quaternion.Euler(xRotation, yRotation, 0);
        transform.rotation = Quaternion.Euler(0, yRotation, 0);


        //moveDir & speed modifier on slope
        slopeMoveDir = Vector3.ProjectOnPlane(moveDir, slopeHit.normal);


        //jumping
        if (Input.GetKeyDown(jumpKey) && isGrounded)
        {
            Jump();
        }
    }

    private void FixedUpdate()
    {
        //player movement (done in fixedupdate since its physics based)
        movePlayer();
    }

    private void playerInput()
    {
        //getting input from the player
        moveHorizontal = Input.GetAxisRaw("Horizontal");
        moveVertical = Input.GetAxisRaw("Vertical");
        
        //moveDirection, determines where the player will be going when pressing it's movement keys.
        moveDir = orientation.forward * moveVertical + orientation.right * moveHorizontal;
        
        //gets the player's mouse input, and sets the mouseX and mouseY to the result, rotating the player.
        mouseX = Input.GetAxisRaw("Mouse X");
        mouseY = Input.GetAxisRaw("Mouse Y");

        //setting the yRotation & xRotation of the player.
        yRotation += mouseX * sensX * sensMultiplier;
        // Subtracted so moving the mouse up pitches the view up.
        xRotation -= mouseY * sensY * sensMultiplier;

        //clamping the rotation so looking up/down doesn't go past 90
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        //applies the rotation to the camera & the orientation (player)
        cam.transform.rotation = Quaternion.Euler(xRotation, yRotation, 0);
        orientation.transform.rotation = Quaternion.Euler(0, yRotation, 0);
    }

    private void movePlayer()
    {
        //applies a force to the player to make it move
        if (isGrounded && !onSlope())
        {
            // Normalized so diagonals are not faster; at walk speed 4 * 10 gives 40 acceleration,
            // 16 in air.
            rb.AddForce(moveDir.normalized * moveSpeed * moveMultiplier, ForceMode.Acceleration);
        }
        //force to the player while on a slope
        else if (isGrounded && onSlope())
        {
            // slopeMoveDir was projected in Update onto the hit from the latest onSlope call.
            rb.AddForce(slopeMoveDir.normalized * moveSpeed * moveMultiplier, ForceMode.Acceleration);
        }
        //applies 40% (by default) of the force to the player while mid-air
        else
        {
            rb.AddForce(moveDir.normalized * moveSpeed * moveMultiplier * airMultiplier, ForceMode.Acceleration);
        }
        
    }

    private void controlSpeed()
    {

        //sprint speed (uses Linear interpolation)
        if (Input.GetKey(sprintKey) && isGrounded)
        {
            // t is acceleration * deltaTime: at 60 fps about 0.17 of the gap closes per frame.
            moveSpeed = Mathf.Lerp(moveSpeed, sprintSpeed, acceleration * Time.deltaTime);
        }
        //walking speed
        else
        {
            moveSpeed = Mathf.Lerp(moveSpeed, walkSpeed, acceleration * Time.deltaTime);
        }

    }

    /// <summary>
    /// Impulse is mass-scaled: upward speed gains jumpForce / mass, 5 for a mass of 1.
    /// </summary>
    private void Jump()
    {
        //sets velocity correctly, so jumping doesn't send you high in the sky (happens w/o it)
        rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);

        //applies force to the player, sending it up.
        rb.AddForce(transform.up * jumpForce, ForceMode.Impulse);
    }

    private void controlDrag()
    {
        //ground drag if on the ground, air drag if not
        if (isGrounded)
        {
            // Drag damps velocity each physics step; lower air drag keeps momentum through jumps.
            rb.drag = groundDrag;
        }
        else
        {
            rb.drag = airDrag;
        }
    }
}
