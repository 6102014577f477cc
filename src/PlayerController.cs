/*
 * Drives the player. FixedUpdate moves and turns the body from axis input: with mouse look
 * normally, or keyboard-only when DoomLike is set. It also pushes the body up while a short
 * downward ray finds ground. Update casts a forward ray and shows the X marker on any Charger it
 * hits. On E, it plays a random clip and asks the GameController to destroy that charger.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    
    public float WalkingSpeed = 7.5f;
    public float LookSpeed = 2.0f;
    public float XLimit = 45f;
    public bool JumpActive = true;
    public float JumpForce = 1;
    public bool DoomLike = true;
    /// <summary>
    /// Length of the downward ground check from the transform position. A jump is only allowed if
    /// something lies within 0.7 units below.
    /// </summary>
    private readonly float RayDistance = .7f;
    public float InteractRange = 2;

    private Vector3 moveDirection = Vector3.zero;
    private GameObject PlayerCamera;
    private Rigidbody Controller;
    public GameObject GameController;
    private Ray Ground;
    private Ray Interact;
    /// <summary>
    /// Accumulated camera pitch, kept within plus or minus XLimit. With XLimit 45, it stays between
    /// -45 and 45 degrees.
    /// </summary>
    private float rotationX = 0;
    /// <summary>
    /// Holds the marker shown last frame. It is hidden at the start of each Update, so only the
    /// charger aimed at now shows it.
    /// </summary>
    private GameObject LastInteractionIndicator;
    
    public AudioSource AudioSource;

    public AudioClip[] AudioClips;

    void Start()
    {
        GameController = GameObject.FindGameObjectWithTag("GameController");
        PlayerCamera = GameObject.Find("Camera");
        Controller = GetComponent<Rigidbody>();
        // Stops collisions from tipping the body; only this script rotates it.
        Controller.freezeRotation = true;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void FixedUpdate()
    {
        if (!DoomLike)
        {
            float curSpeedX = Input.GetAxis("Vertical");
            float curSpeedY = Input.GetAxis("Horizontal");
            moveDirection = (transform.forward * curSpeedX) + (transform.right * curSpeedY);
            // Position is set directly rather than through the rigidbody, scaled by the fixed step
            // time.
            transform.position += Time.fixedDeltaTime * WalkingSpeed * moveDirection;

            // The mouse Y axis is negated because in Unity a negative X rotation tilts the camera
            // upward.
            rotationX += -Input.GetAxis("Mouse Y") * LookSpeed;
            rotationX = Mathf.Clamp(rotationX, -XLimit, XLimit);

            PlayerCamera.transform.localRotation = Quaternion.Euler(rotationX, 0, 0);
            transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * LookSpeed, 0);
        }
        else
        {
            float curSpeedX = Input.GetAxis("Vertical");
            moveDirection = (transform.forward * curSpeedX);
            transform.position += Time.fixedDeltaTime * WalkingSpeed * moveDirection;
            
            // In this mode the horizontal axis turns the body instead of strafing, and the camera
            // pitch is left as it is.
            transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Horizontal") * LookSpeed, 0);
        }
        
        if (JumpActive)
        {
            Ground = new Ray(transform.position, -transform.up);
            Debug.DrawLine(Ground.origin, Ground.origin + Ground.direction * RayDistance, Color.green);

            // GetKey is true for as long as Space is held. The force is therefore added on every
            // fixed step while grounded, not once per press.
            if (Physics.Raycast(Ground, RayDistance) && Input.GetKey(KeyCode.Space))
            {
                Controller.AddForce(0, JumpForce, 0);
            }

        }
    }

    private void Update()
    {
        Interact = new Ray(transform.position, transform.forward);
        Debug.DrawLine(Interact.origin, Interact.origin + Interact.direction * InteractRange, Color.blue);
        if (LastInteractionIndicator)
        {
            LastInteractionIndicator.SetActive(false);
        }
        if (Physics.Raycast(Interact, out RaycastHit hit, InteractRange))
        {
            if (hit.collider.gameObject.CompareTag("Charger"))
            {
                // Every Charger object needs a child named X, or this lookup fails.
                LastInteractionIndicator = hit.collider.gameObject.transform.Find("X").gameObject;
                LastInteractionIndicator.SetActive(true);
                if (Input.GetKeyDown(KeyCode.E))
                {
                    AudioSource.pitch = Random.Range(.8f, 1f);
                    AudioSource.PlayOneShot(AudioClips[Random.Range(0, AudioClips.Length)]);
                    GameController.GetComponent<GameController>().DestroyCharger(hit.transform.gameObject);
                }
            }
        }
    }
}
