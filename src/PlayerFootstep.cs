/*
 * Plays a random footstep clip at fixed intervals while the grounded player has moved far enough
 * horizontally since the previous check, and stays silent while UI is shown or control is locked.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerFootstep : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip[] footstepSounds;

    private float nextPlayTime = 0f;
    private Vector3 prePos = Vector3.zero;
    private PlayerInput playerInput;
    private InputAction moveAction;
    private InputAction sprintAction;
    private CharacterController charaController;

    private const float PLAY_INTERVAL_FOR_WALK = 0.4f;
    private const float PLAY_INTERVAL_FOR_RUN = 0.3f;

    private void Start()
    {
        playerInput = GetComponent<PlayerInput>();
        charaController = GetComponent<CharacterController>();

        moveAction = playerInput.actions.FindAction("Move");
        sprintAction = playerInput.actions.FindAction("Sprint");

        prePos = transform.position;
    }

    private void Update()
    {
        if (GeneralGameManager.IsLockControl)
        {
            return;
        }
        if (GeneralGameManager.IsShowAnyUi())
        {
            return;
        }
        if (!charaController.isGrounded)
        {
            return;
        }
        if (Time.time < nextPlayTime)
        {
            return;
        }

        // The next check is due 0.3 s later while sprint is held, or 0.4 s later otherwise. prePos
        // is refreshed only when a check runs, so distance is measured over that whole span.
        nextPlayTime = Time.time + (sprintAction.IsPressed() ? PLAY_INTERVAL_FOR_RUN : PLAY_INTERVAL_FOR_WALK);

        var moveVec = transform.position - prePos;
        prePos = transform.position;
        var moveVecFlat = new Vector3(moveVec.x, 0, moveVec.z);

        // Squared horizontal distance must exceed 0.1, about 0.32 units: walking 1 unit/s for 0.4
        // s gives 0.16, which plays a step.
        if (moveVecFlat.sqrMagnitude > 0.1f)
        {
            PlayFootstepSound();
        }
    }

    private void PlayFootstepSound()
    {
        var idx = Random.Range(0, footstepSounds.Length);
        audioSource.PlayOneShot(footstepSounds[idx]);
    }
}
