/*
 * Drives a rigidbody first-person player that can walk, sprint, slide, jump, air jump and wall
 * run. Input callbacks set crouch targets and apply jump impulses, and Update sums the mouse
 * movement. FixedUpdate then runs state detection, wall grip, camera, movement and drag in that
 * order. The sphere-cast checks write wallNormal, currentWall and EnviromentVelocity, and the
 * jump, state and drag steps read them.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MovmentController : MonoBehaviour
{
    public WallData defaultWallBehaviour;

    #region Public Inputs
    [Space (10)] [Header("Inputs")]
    [SerializeField] private InputActionReference Movement;
    [SerializeField] private InputActionReference Look;
    [SerializeField] private InputActionReference Jump;
    [SerializeField] private InputActionReference GrabSlide;
    #endregion

    #region Config Struct
    [Space (10)] [Header("Player Movment Configuration")]
    public MovmentConfig MovmentConfig;
    #endregion

    #region Player State
    [Space (10)] [Header("Current state of the player")]
    public bool Grounded = true;
    public bool WallRunning = false;
    public bool GradSliding = false;
    /// <summary>
    /// Holds the velocity of the rigidbody hit by the last wall or ground check. Drag is applied
    /// relative to it, so moving surfaces carry the player.
    /// </summary>
    public Vector3 EnviromentVelocity = Vector3.zero;
    #endregion


    #region Private Variables
    Rigidbody playerRB;
    CapsuleCollider playerCollider;
    GameObject playerCamera;

    Vector2 input;
    Vector2 lookDelta;

    float currentRoll;
    float targetRoll;
    float currentHeight;
    float targetHeight;
    Vector3 wallNormal;
    WallData currentWall;

    /// <summary>
    /// Counts down every physics step, and a jump needs it below zero. jumpCounter is refilled to
    /// AirJumps while Grounded, and every jump spends one, ground jumps included.
    /// </summary>
    float jumpTimer;
    int jumpCounter;
    float pittyTimer;
    float drag;
    #endregion

    void GrabSlideHandler(InputAction.CallbackContext context){
        if(context.started){
            targetHeight = MovmentConfig.SlidingHeight;
            GradSliding = true;
        }

        if(context.canceled){
            targetHeight = MovmentConfig.StandingHeight;
            GradSliding = false;
        }
        
    }
    void JumpHandler(InputAction.CallbackContext context){
        // Runs on the action's started phase. The condition groups as (wall running on a runnable
        // wall) or (grace time left and airborne).
        if(jumpCounter > 0 && jumpTimer < 0 ){
            jumpCounter--;
            jumpTimer = MovmentConfig.JumpCooldown;
            if((WallRunning && currentWall.canRun) || pittyTimer > 0 && !Grounded){
                // The wall jump adds a kick out of the wall that matches any wall velocity moving
                // away from it. It also adds a push along up, twice the normal and the tangent on
                // the side the player faces, scaled by 1 - |normal·forward| and WallJumpPower.
                // Facing along the wall gives full power, and facing straight into it gives none.
                Vector3 tangent = Vector3.Cross(transform.up, wallNormal);
                playerRB.AddForce(
                    wallNormal*Mathf.Max(0, Vector3.Dot(wallNormal, EnviromentVelocity)) +
                    (transform.up + wallNormal*2 + tangent*Mathf.Sign(Vector3.Dot(tangent, transform.forward))).normalized*(1-Mathf.Abs(Vector3.Dot(wallNormal, transform.forward)))
                    *MovmentConfig.WallJumpPower, ForceMode.VelocityChange);
            }else{
                // Ground jumps go straight up, while airborne jumps tilt toward the local input.
                // Forward input gives 2·up + forward, which normalises to about (0, 0.89, 0.45).
                // Downward speed is cancelled too, so a player falling at 5 gets 5 added upward.
                Vector3 jumpVector = transform.up*2 + (Grounded? transform.up : (Vector3)(transform.localToWorldMatrix*new Vector4(input.x, 0, input.y)));
                playerRB.AddForce(jumpVector.normalized*MovmentConfig.JumpPower 
                    - Mathf.Min(playerRB.velocity.y, 0)*Vector3.up, ForceMode.VelocityChange);
            }
        }
    }

    void Start()
    {
        playerRB = GetComponent<Rigidbody>();
        playerCollider = playerRB.GetComponent<CapsuleCollider>();
        playerCamera = Camera.main.gameObject;

        targetHeight = MovmentConfig.StandingHeight;

        Movement.action.Enable();
        Look.action.Enable();
        Jump.action.Enable();
        GrabSlide.action.Enable();

        Jump.action.started += JumpHandler;
        GrabSlide.action.started += GrabSlideHandler;
        GrabSlide.action.canceled += GrabSlideHandler;

        Cursor.lockState = CursorLockMode.Locked;
    }

  
    bool checkWall(Vector3 castDirection){
        RaycastHit hit;
        // Sweeps a 0.49-radius sphere 0.1 units from the centre. Hits whose normal points below
        // horizontal, such as ceilings, are ignored.
        if(Physics.SphereCast(transform.position, 0.49f, castDirection, out hit, 0.1f)){
            if(Vector3.Dot(hit.normal, Vector3.up) < 0){
                return false;
            }
            wallNormal = hit.normal;
            Wall wall = hit.transform.GetComponent<Wall>();
            if(wall){
                currentWall = wall.data;
            }else{
                currentWall = defaultWallBehaviour;
            }
            Rigidbody enviromentRB = hit.transform.GetComponent<Rigidbody>();
            if(enviromentRB){
                EnviromentVelocity = enviromentRB.velocity;
            }else{
                EnviromentVelocity = Vector3.zero;
            }
            return true;
        }
        return false;
    }
    bool checkWalls(){
        if(checkWall(transform.right)){
            return true;
        }
        if(checkWall(-transform.right)){
            return true;
        }
        if(checkWall(-transform.forward)){
            return true;
        }

        return false;
    }
    bool checkGround(){
        RaycastHit hit;
        // currentWall and EnviromentVelocity are overwritten on any hit, even when the surface is
        // then rejected as too steep or not standable.
        if(Physics.SphereCast(transform.position, 0.5f, -transform.up, out hit, 0.75f)){
            Wall wall = hit.transform.GetComponent<Wall>();
            if(wall){
                currentWall = wall.data;
            }else{
                currentWall = defaultWallBehaviour;
            }
            Rigidbody enviromentRB = hit.transform.GetComponent<Rigidbody>();
            if(enviromentRB){
                EnviromentVelocity = enviromentRB.velocity;
            }else{
                EnviromentVelocity = Vector3.zero;
            }
            return currentWall.canStand && Vector3.Dot(hit.normal, Vector3.up) > MovmentConfig.FlatThreshold;
        }
        return false;
    }
    void UpdateState(){
        // The wall check runs first, so WallRunning uses the wall's data before checkGround can
        // overwrite currentWall. Grounded is also true while wall running, which refills jumps on
        // walls.
        WallRunning = checkWalls() && currentWall.canRun;
        Grounded = checkGround() || WallRunning;

        jumpTimer -= Time.deltaTime;
        
        // Moves currentHeight toward targetHeight by at most CrouchSpeed per second without
        // overshooting. For example, going from 2 toward 1 at speed 4 with a 0.02 step gives 1.92.
        currentHeight += Mathf.Min(MovmentConfig.CrouchSpeed*Time.deltaTime, Mathf.Abs(targetHeight - currentHeight))*Mathf.Sign(targetHeight-currentHeight);
        if(Grounded){
            jumpCounter = MovmentConfig.AirJumps;
            if(WallRunning){
                pittyTimer = MovmentConfig.JumpPitty;
                drag = GradSliding ? 10 : MovmentConfig.AirDrag;
            }else{
                drag = GradSliding ? MovmentConfig.SliddingDrag : MovmentConfig.GroundedDrag;
                playerCollider.height = currentHeight;
                // The camera sits at half the height minus 0.5, so a height of 2 gives 0.5. Only
                // plain ground applies the crouch height.
                playerCamera.transform.localPosition = new Vector3(playerCamera.transform.localPosition.x, currentHeight/2-0.5f, playerCamera.transform.localPosition.z);
            }
        }else{
            EnviromentVelocity = Vector3.zero;
            drag = MovmentConfig.AirDrag;
            pittyTimer -= Time.deltaTime;
            playerCollider.height = MovmentConfig.AirborneHeight;
        }
    }
    void ProcessWallRunning(){
        if(WallRunning){
            // A wall on the right has a normal pointing left, so the dot product is -1 and the
            // roll target becomes +10 degrees.
            targetRoll = -10*Vector3.Dot(Camera.main.transform.right, wallNormal);
            // Cancels WallGrip times gravity and presses the player into the wall so the sphere
            // casts keep hitting it.
            playerRB.AddForce(-Physics.gravity*MovmentConfig.WallGrip, ForceMode.Acceleration);
            playerRB.AddForce(-wallNormal*15, ForceMode.Acceleration);
        }else{
            targetRoll = 0;
        }
        
    }
    void ProcessCameraRotation(){
        Vector2 mouseMovment = MovmentConfig.LookSensitivity*lookDelta;
        lookDelta = Vector2.zero;

        playerRB.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y + mouseMovment.x, 0);
        
        currentRoll -= Mathf.Min(Time.deltaTime*MovmentConfig.ViewRollSpeed, Mathf.Abs(currentRoll - targetRoll))*Mathf.Sign(currentRoll - targetRoll);
        playerCamera.transform.localRotation = Quaternion.Euler(playerCamera.transform.rotation.eulerAngles.x + mouseMovment.y, 0, currentRoll);
    }
    void ProcessMovmentInput(){
        input = Movement.action.ReadValue<Vector2>();
        // Takes the target local velocity minus the current one. Forward uses SprintSpeed,
        // sideways and backward use WalkSpeed, and sliding makes the target zero.
        Vector3 idealVelocity = 
            new Vector3(
                input.x*MovmentConfig.WalkSpeed,
                0,
                input.y > 0 ? input.y*MovmentConfig.SprintSpeed : input.y*MovmentConfig.WalkSpeed)*(GradSliding?0:1)
             - Quaternion.Inverse(playerRB.rotation)*playerRB.velocity;
             //hacky crap below
            if(input.y > 0){
                // While a direction is held, the correction never opposes it, so extra speed such
                // as 14 against a target of 10 is not braked.
                idealVelocity.z = Mathf.Max(0, idealVelocity.z);
            }
            if(input.y < 0){
                idealVelocity.z = Mathf.Min(0, idealVelocity.z);
            }
            if(input.x > 0){
                idealVelocity.x = Mathf.Max(0, idealVelocity.x);
            }
            if(input.x < 0){
                idealVelocity.x = Mathf.Min(0, idealVelocity.x);
            }
            // Drops the vertical part and scales the rest by the grounded or airborne
            // acceleration, which steers the player toward the target speed.
            playerRB.AddRelativeForce(Vector3.Scale(idealVelocity, Vector3.one-Vector3.up)*(Grounded ? MovmentConfig.Acceleration : MovmentConfig.AirborneAcceleration), ForceMode.Acceleration);
    }

    void ProcessDrag(){
        // Scales velocity relative to the touched surface by 1 - dt·drag each step, so drag 5 at a
        // 0.02 step keeps 90%. The factor stays positive only while drag is below 1/dt.
        playerRB.velocity = EnviromentVelocity + (playerRB.velocity - EnviromentVelocity)*(1-Time.deltaTime*drag);
    }
    void OnDestroy(){
        Jump.action.started -= JumpHandler;
        GrabSlide.action.started -= GrabSlideHandler;
        GrabSlide.action.canceled -= GrabSlideHandler;
    }
    void Update(){
        // Mouse delta is per frame: it is summed here and spent by the next physics step.
        lookDelta += Look.action.ReadValue<Vector2>();
    }
    void FixedUpdate(){
        UpdateState();
        ProcessWallRunning();
        ProcessCameraRotation();
        ProcessMovmentInput();
        ProcessDrag();
    }
}
