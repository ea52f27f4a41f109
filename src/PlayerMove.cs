/*
 * Drives first-person movement each frame through a CharacterController: gravity and jumping,
 * crouch height, turning from look input, and accelerated walking and sprinting. Input actions are
 * looked up by name in OnEnable from the PlayerInput fetched in Awake, which Unity calls first.
 * The whole update is skipped while controls are locked or any UI is open, so gravity and motion
 * pause at those times too.
 */
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerMove : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] bool isSprint = false;
    [SerializeField] bool isCrouch = false;
    [SerializeField] ObscuredFloat velocityY = 0;
    [SerializeField] ObscuredFloat currentMoveSpeed = 0;
    ObscuredFloat standHeight = 1.7f, standCenter = 0.9f;
    ObscuredFloat crouchHeight = 1.3f, crouchCenter = 0.7f;
    ObscuredFloat standCamHeight = 1.6f;
    ObscuredFloat crouchCamHeight = 0.9f;

    public bool isGrounded = false;

    [Header("Settings")]
    [SerializeField] Transform camTf;
    InputAction moveAction;
    InputAction lookAction;
    InputAction jumpAction;
    InputAction sprintAction;
    InputAction crouchAction;

    [Header("Input Values")]
    public Vector2 moveInput = Vector2.zero;
    public Vector2 lookInput = Vector2.zero;
    const float MOVE_SPEED_ACCELERATION = 20f;
    const float MOVE_SPEED = 3f;
    const float ROTATE_SPEED = 6f;
    const float JUMP_FORCE = 4f;
    const float SPRINT_SPEED_MLP = 1.5f;
    const float CAM_FORWARD_OFFSET = 0.3f;
    CharacterController charaController = null;
    PlayerInput playerInput = null;

    void Awake()
    {
        charaController = GetComponent<CharacterController>();
        playerInput = GetComponent<PlayerInput>();
    }

    void OnEnable()
    {
        moveAction = playerInput.actions.FindAction("Move");
        lookAction = playerInput.actions.FindAction("Look");
        jumpAction = playerInput.actions.FindAction("Jump");
        sprintAction = playerInput.actions.FindAction("Sprint");
        crouchAction = playerInput.actions.FindAction("Crouch");
    }

    void Update()
    {
        if (GeneralGameManager.IsLockControl)
        {
            return;
        }
        if (GeneralGameManager.IsShowAnyUi())
        {
            return;
        }

        // Gravity accumulates every frame, but a grounded controller overrides it further down, so
        // it only builds up while airborne.
        velocityY += Physics.gravity.y * Time.deltaTime;
        isGrounded = charaController.isGrounded;

        // Crouch
        if (charaController.isGrounded)
        {
            // Crouching is only possible on the ground; in the air the standing shape is forced.
            isCrouch = crouchAction.IsPressed();
        }
        else
        {
            isCrouch = false;
        }

        charaController.height = isCrouch ? crouchHeight : standHeight;
        charaController.center = Vector3.up * (isCrouch ? crouchCenter : standCenter);

        Vector3 targetCamHeightPos = Vector3.up * (isCrouch ? crouchCamHeight : standCamHeight) + Vector3.forward * CAM_FORWARD_OFFSET;
        // Lerping by deltaTime*10 eases the camera toward the stand or crouch eye point instead of
        // snapping to it.
        camTf.localPosition = Vector3.Lerp(camTf.localPosition, targetCamHeightPos, Time.deltaTime * 10);

        {
            lookInput = lookAction.ReadValue<Vector2>();
            // Gamepad stick values are rates, so they are scaled by frame time; mouse deltas are
            // already per frame and get a fixed 0.016 factor, e.g. a delta of 10 at sensitivity 1
            // turns 10*6*0.016 = 0.96 degrees.
            bool isGamepad = playerInput.currentControlScheme == "Gamepad" || (playerInput.devices.Count > 0 && playerInput.devices[0] is Gamepad);
            float rotate = lookInput.x * ROTATE_SPEED * SettingManager.Instance.SensitivityValue;
            if (isGamepad) rotate *= Time.deltaTime;
            else rotate *= 0.016f;

            transform.Rotate(Vector3.up, rotate);
        }


        if (charaController.isGrounded)
        {
            // A small downward speed keeps the controller pressed into the ground so that
            // isGrounded stays true after the next Move; a jump press replaces it with JUMP_FORCE.
            velocityY = -0.5f;
            if (jumpAction.WasPressedThisFrame())
            {
                velocityY = JUMP_FORCE;
            }
        }

        // 移動入力
        moveInput = moveAction.ReadValue<Vector2>();

        if (moveInput.sqrMagnitude >= 0.1f)
        {
            // Speed rises by 20 per second up to 3, so it reaches full speed in 0.15 s; input
            // below a squared magnitude of 0.1 (about 0.32 in length) stops the player at once.
            currentMoveSpeed = Mathf.Clamp(currentMoveSpeed + Time.deltaTime * MOVE_SPEED_ACCELERATION, 0, MOVE_SPEED);
        }
        else
        {
            currentMoveSpeed = 0;
        }

        // Sprint scales only the horizontal speed, to 4.5 at full speed; vertical velocity is
        // added unscaled, and the whole vector then becomes a per-frame distance.
        Vector3 moveVector = (transform.forward * moveInput.y + transform.right * moveInput.x) * currentMoveSpeed * (sprintAction.IsPressed() ? SPRINT_SPEED_MLP : 1) + Vector3.up * velocityY;
        moveVector *= Time.deltaTime;
        charaController.Move(moveVector);
        // Move input longer than 0.3 locks the mouse pointer again.
        if (moveInput.magnitude > CAM_FORWARD_OFFSET) MousePointerManager.Lock();
    }
}
