using UnityEngine;
using Cinemachine;
using System.Collections.Generic;
using Photon.Pun;

/// <summary>
/// Local third-person movement, gravity, jumping and cursor handling; the static events report
/// state changes.
/// </summary>
public class PlayerMoveManager : MonoBehaviourPun
{

    ///Angle for correct movement
    [HideInInspector]
    public float currentAngle;
    [HideInInspector]
    public float currentAngleVelocity;

    ///For Mutiplayer 
    ///Multiplayer Storing Name
    [SerializeField]
    public string PlayerName;
    ///Walk/Run Speed
    [HideInInspector]
    public float speed = 0.5f;
    [HideInInspector]
    public float runSpeed = 2f;
    ///Added Jump Speed For Player
    [HideInInspector]
    public float jumpSpeedWalk;
    [HideInInspector]
    public float jumpSpeedRun;

    ///Need For To Access CharacterController Inorder To Move The Player
    [HideInInspector]
    CharacterController controller;

    ///Height of player for gravity
    [HideInInspector]
    float velocityY;

    ///Smoothing The Rotation
    [HideInInspector]
    public float rotationSmoothTime = 0.2f;
    [HideInInspector]
    float speedDefault;

    //Delegates And Events
    ///To know what type of movement player is doing
    [HideInInspector]
    public CharacterState characterState;
    [HideInInspector]
    public MouseState mouseState;
    /// <summary>
    /// Static events are shared by every instance; only the local player raises and consumes them.
    /// </summary>
    public delegate void Running();
    public static Running OnRun;
    public delegate void Walking();
    public static Walking OnWalk;
    public delegate void Jumping();
    public static Jumping OnJump;
    public delegate void Idle();
    public static Idle OnIdle;
    public delegate void Falling();
    public static Falling OnFall;
    
    ///For Camera 
    [Header("Camera")]
    [SerializeField]
    public float xSensitivity = 300f;
    [SerializeField]
    public bool invertX = false;
    [SerializeField]
    public float ySensitivity = 2;
    [SerializeField]
    public bool invertY = true;

    ///Reading the actual vector of the movement from the joystick or WASD/ Up Down Left Right 
    [HideInInspector]
    private Vector3 currentAxis;

    ///Gravity For Player
    [Header("Gravity")]
    [SerializeField]
    public float raycastOffset = 1f;
    [SerializeField]
    public float gravity = 9.8f;
    [SerializeField]
    public float gravityMultiplier = 2f;
    [SerializeField]
    public float groundedGravity = -0.5f;
    public float jumpHeight = 3;
    [HideInInspector]
    private bool jumpPressed = false;
    [HideInInspector]
    private bool isGrounded = true;

    ///for future use: to check for which keys are assigned - useful for Mobile input vs PC inputs
    [HideInInspector]
    private List<CharacterProperties> CharacterConfig;
    bool escLockMode;

    ///Ran At Start
    void Start()
    {
        ///For Multiplayer 
        if(PhotonNetwork.InRoom && !photonView.IsMine)return;///If The Player Has Entered A room then any move made by player not the current player wont be affetcted
        ///Disable Interactable UI State
        GlobalRefrences.isInteractableUIEnabled = false;

        ///Getting Player Controller To Controller
        controller = GetComponent<CharacterController>();

        ///For player camera assigned in refrences
        GlobalRefrences.myPlayer = gameObject;
        // The camera must be a child of the player; remote copies disable theirs in Update.
        GlobalRefrences.myPlayerCam = gameObject.GetComponentInChildren<CinemachineFreeLook>();
        GlobalRefrences.myPlayerCam.m_YAxis.m_InvertInput = invertY;
        GlobalRefrences.myPlayerCam.m_XAxis.m_InvertInput = invertX;
        GlobalRefrences.myPlayerCam.m_YAxis.m_MaxSpeed = ySensitivity;
        GlobalRefrences.myPlayerCam.m_XAxis.m_MaxSpeed = xSensitivity;

        ///While Jumping Vector for speed
        jumpSpeedWalk = speed * 2f;
        jumpSpeedRun = runSpeed * 2f;

        ///For cursor Manager
            escLockMode = true;
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            mouseState = MouseState.Locked;

        ///Default Speed Ran and Walk
        speedDefault = 0f;
    }
    ///Ran every frame
    void Update(){

        // Remote players only turn off their child camera so it never competes with the local one.
        if(PhotonNetwork.InRoom && !photonView.IsMine){
            CinemachineFreeLook otherCam = gameObject.GetComponentInChildren<CinemachineFreeLook>();
            if(otherCam != null) otherCam.gameObject.SetActive(false);
            return;
        }
        // While interactable UI is on, movement, gravity and jumping stop and the camera stops
        // reading mouse input.
        if(GlobalRefrences.isInteractableUIEnabled)
        {
            ///Lock mouse vibility and lock state if not already toggled off
            if(mouseState == MouseState.Locked){
                ///Disable Moving camera around to look mouse using cinemachine
                GlobalRefrences.myPlayerCam.m_YAxis.m_InputAxisName = "";
                GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisName = "";
                GlobalRefrences.myPlayerCam.m_YAxis.m_InputAxisValue = 0f;
                GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisValue = 0f;
                
                
                //Reset Vibility
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
                mouseState = MouseState.Free;
            }
            
        }else{
            ///Cache Checks
            CursorManager();
            StateManager();
            Jump();
            ///Get Input From User
            currentAxis = new Vector3(Input.GetAxisRaw("Horizontal"), 0, Input.GetAxisRaw("Vertical")).normalized;
            MoveManager(currentAxis);
            ///Adding Gravity
            HandleGravity();
        }
        }

    //Manages Player Movments
    void MoveManager(Vector3 movement){
        // Grounded speed is chosen first, then overridden while jumping, so airborne movement uses
        // the jump speeds.
        if(Input.GetKey(KeyCode.LeftShift)&& isGrounded){
            speedDefault = runSpeed;
        }
        else if(isGrounded){
            speedDefault = speed;
        }

        if(Input.GetKey(KeyCode.LeftShift) && characterState.playerState == PlayerState.Jumping){
            speedDefault = jumpSpeedRun;
        }
        else if (characterState.playerState == PlayerState.Jumping){
            speedDefault = jumpSpeedWalk;
        }
        //Activate Move State When Input is Enter By User        
        if (movement.magnitude >= 0.1f) {


            //Get angle of the movement
            float targetAngle = Mathf.Atan2(movement.x, movement.z) * Mathf.Rad2Deg + Camera.main.transform.eulerAngles.y;
            currentAngle = Mathf.SmoothDampAngle(currentAngle, targetAngle, ref currentAngleVelocity,rotationSmoothTime);
            transform.rotation = Quaternion.Euler(0f, currentAngle, 0f);

            //Assign the charater to move forwared in the angle of the movement
            var moveDir = Quaternion.Euler(0f, targetAngle, 0f) * Vector3.forward;
            controller.Move(moveDir * speedDefault * Time.deltaTime);
        }
    }

    ///Handles Gravity
    void HandleGravity() {
        // Once the controller stands on the ground, velocity holds at groundedGravity; a jump replaces it.
        velocityY -= gravity * gravityMultiplier * Time.deltaTime;
        controller.Move(Vector3.up * velocityY * Time.deltaTime);
        if (controller.isGrounded) velocityY = groundedGravity;
    }

    ///Manages State, Raycast To Check if player is Grounded
    void StateManager(){
        RaycastHit hit;
        // The ray starts at the transform position, so raycastOffset must reach the ground from
        // the pivot.
        if (Physics.Raycast(transform.position, Vector3.down,out hit, raycastOffset)){
            isGrounded = true;
         }else{
            //Switch to falling state
            isGrounded = false;
         }
         ///Code to check which state player is in
         if(isGrounded && currentAxis.magnitude < .1f && !jumpPressed){
             ///If Player Is Idle on the ground
             characterState.playerState = PlayerState.Idle;
             OnIdle?.Invoke();
         }else if (!isGrounded && !jumpPressed){
             ///If Player is falling
             characterState.playerState = PlayerState.Falling;
             OnFall?.Invoke();
         }
         // The walk and run tests compare speedDefault exactly with speed and runSpeed, so any
         // other value raises neither event.
         if(isGrounded && currentAxis.magnitude >= .1f && speedDefault == speed && !jumpPressed){
             ///If Player Is Walking on the ground
             characterState.playerState = PlayerState.Walking;
             OnWalk?.Invoke();
         }else if(isGrounded && currentAxis.magnitude >= .1f && speedDefault == runSpeed && !jumpPressed){
             ///If Player Is Running on the ground
             characterState.playerState = PlayerState.Running;
             OnRun?.Invoke(); 
         }
         
    }

    ///Manages Jump
    void Jump(){
        ///Checking if player is on the ground
        if (isGrounded){
            ///Checking Jump State
            if (jumpPressed && controller.isGrounded){
                ///Jump has landed and now it will switch to idle state
                characterState.playerState = PlayerState.Idle;
                jumpPressed = false;
            }else if(!jumpPressed && Input.GetKey(KeyCode.Space)){
                jumpPressed = true;
                characterState.playerState = PlayerState.Jumping;
                OnJump?.Invoke();
                // Takeoff speed from v = sqrt(2gh); with a height of 3 and gravity 9.8, about
                // 7.67. Falling uses twice the gravity, so the peak is lower than jumpHeight.
                velocityY = Mathf.Sqrt(jumpHeight * 2f * gravity);
            }        
        }
    }

    ///Manages States of Cursor Locked,Free
    void CursorManager(){
        
        ///If Cursor is not visible and key pressed is esc
        if(Input.GetKeyDown(KeyCode.Escape)){
            // Escape toggles the lock and its escLockMode; holding LeftCommand frees the cursor
            // only while escLockMode is on.
            CursorChangeState();            
        }
        else if (Input.GetKey(KeyCode.LeftCommand) && escLockMode){
            if(mouseState == MouseState.Locked){
                ///Disable Moving camera around to look mouse using cinemachine
                GlobalRefrences.myPlayerCam.m_YAxis.m_InputAxisName = "";
                GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisName = "";
                GlobalRefrences.myPlayerCam.m_YAxis.m_InputAxisValue = 0f;
                GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisValue = 0f;
                //Cursor for unlocked 
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
                mouseState = MouseState.Free; 
            }
            
        }else if (escLockMode){
            ///If mouse locked
            if(mouseState == MouseState.Free){
                //Allow Cinemachine to move camera with mouse/Right Joystick
                GlobalRefrences.myPlayerCam.m_YAxis.m_InputAxisName = "Mouse Y";
                GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisName = "Mouse X";
                //Set Vibility Of Mouse
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                mouseState = MouseState.Locked;
            }
        }
    }

    //Function to chnage state of cursor
    public void CursorChangeState(){
        ///If Mouse Locked and Esc Was Pressed
        if(mouseState == MouseState.Locked){
                ///Disable Moving camera around to look mouse using cinemachine
                GlobalRefrences.myPlayerCam.m_YAxis.m_InputAxisName = "";
                GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisName = "";
                GlobalRefrences.myPlayerCam.m_YAxis.m_InputAxisValue = 0f;
                GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisValue = 0f;

                //Set Vibility Of Mouse
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
                mouseState = MouseState.Free;
                // Turning escLockMode off stops CursorManager from relocking until Escape is
                // pressed again.
                escLockMode = false;
            }else if (mouseState == MouseState.Free){
                //Allow Cinemachine to move camera with mouse/Right Joystick
                GlobalRefrences.myPlayerCam.m_YAxis.m_InputAxisName = "Mouse Y";
                GlobalRefrences.myPlayerCam.m_XAxis.m_InputAxisName = "Mouse X";
                //Set Vibility Of Mouse
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                mouseState = MouseState.Locked;
                escLockMode = true;
            }
    }
}
