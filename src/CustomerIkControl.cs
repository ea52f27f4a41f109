/*
 * Drives Unity humanoid IK for a character's head look-at and both hands, using scene transforms
 * as targets and a weight for each goal. On every IK pass, OnAnimatorIK reads the current target
 * transforms and weight fields and passes them to the Animator. The public methods therefore only
 * move those transforms or change those weights. Timed changes run as coroutines that ease values
 * frame by frame, while the Set…Pos methods write transforms instantly. Nothing here stops an
 * earlier coroutine, so two started on the same value both write to it each frame.
 */
using System.Collections;
using UnityEngine;

public class CustomerIkControl : MonoBehaviour
{
    private Animator animator;

    [Header("IK Targets")]
    [SerializeField] private Transform lookAtTargetTf;
    [SerializeField] private Transform rightHandTargetTf;
    [SerializeField] private Transform leftHandTargetTf;

    [Header("IK Weights")]
    [Range(0, 1)][SerializeField] private float rightHandWeight;
    [Range(0, 1)][SerializeField] private float leftHandWeight;
    [Range(0, 1)][SerializeField] private float lookAtWeight;

    [Header("Settings")]
    [SerializeField] private AnimationCurve moveAnimCurve;

    private void Start()
    {
        // OnAnimatorIK returns early until this lookup has found an Animator.
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Unity calls this during the IK pass of animator layers that have IK Pass enabled.
    /// </summary>
    private void OnAnimatorIK(int layerIndex)
    {
        if (animator == null)
        {
            return;
        }

        // LookAt Target
        if (lookAtTargetTf != null)
        {
            // Everything scales with lookAtWeight. With 0.6, the overall and head weights are 0.6,
            // the body weight is 0.06 and the eyes weight is 0. The clamp of 0.5 limits how far
            // the head turns.
            animator.SetLookAtWeight(lookAtWeight, 0.1f * lookAtWeight, 1 * lookAtWeight, 0, 0.5f);
            animator.SetLookAtPosition(lookAtTargetTf.position);
        }
        else
        {
            // With no target assigned, look-at is switched off completely instead of aiming at a
            // stale position.
            animator.SetLookAtWeight(0);
        }

        // Right Hand Target
        if (rightHandTargetTf != null)
        {
            // Position and rotation share one weight, so the hand follows the target fully at 1
            // and ignores it at 0.
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightHandWeight);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, rightHandWeight);
            animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandTargetTf.position);
            animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandTargetTf.rotation);
        }

        // Left Hand Target
        if (leftHandTargetTf != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandWeight);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, leftHandWeight);
            animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandTargetTf.position);
            animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandTargetTf.rotation);
        }
    }

    #region Public Functions
    public void MoveRightHandPos(Vector3 newPos, Quaternion newRot, float duration)
    {
        StartCoroutine(MoveRightHandPosRoutine(newPos, newRot, duration));
    }
    IEnumerator MoveRightHandPosRoutine(Vector3 newPos, Quaternion newRot, float duration)
    {
        // The start pose is captured once, so this needs rightHandTargetTf assigned before the
        // call.
        Vector3 startPos = rightHandTargetTf.position;
        Quaternion startRot = rightHandTargetTf.rotation;

        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // Clamping keeps the curve input inside 0..1 when the last frame overshoots; for
            // example, duration 0.5 and elapsed 0.52 give t = 1. There is no snap after the loop,
            // so the hand ends at the curve's value at 1. A duration of 0 skips the loop and moves
            // nothing.
            float t = Mathf.Clamp01(elapsedTime / duration);
            rightHandTargetTf.position = Vector3.Lerp(startPos, newPos, moveAnimCurve.Evaluate(t));
            rightHandTargetTf.rotation = Quaternion.Slerp(startRot, newRot, moveAnimCurve.Evaluate(t));
            yield return null;
        }
    }

    public void MoveLeftHandPos(Vector3 newPos, Quaternion newRot, float duration)
    {
        StartCoroutine(MoveLeftHandPosRoutine(newPos, newRot, duration));
    }
    /// <summary>
    /// Mirrors MoveRightHandPosRoutine for the left-hand target.
    /// </summary>
    IEnumerator MoveLeftHandPosRoutine(Vector3 newPos, Quaternion newRot, float duration)
    {
        Vector3 startPos = leftHandTargetTf.position;
        Quaternion startRot = leftHandTargetTf.rotation;

        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / duration);
            leftHandTargetTf.position = Vector3.Lerp(startPos, newPos, moveAnimCurve.Evaluate(t));
            leftHandTargetTf.rotation = Quaternion.Slerp(startRot, newRot, moveAnimCurve.Evaluate(t));
            yield return null;
        }
    }

    public void SetRightHandPos(Vector3 newPos, Quaternion newRot)
    {
        rightHandTargetTf.position = newPos;
        rightHandTargetTf.rotation = newRot;
    }

    public void SetLeftHandPos(Vector3 newPos, Quaternion newRot)
    {
        leftHandTargetTf.position = newPos;
        leftHandTargetTf.rotation = newRot;
    }

    public void SetRightHandWeight(float weight, float duration)
    {
        StartCoroutine(SetRightHandWeightRoutine(weight, duration));
    }

    /// <summary>
    /// The weight is eased linearly here, not through moveAnimCurve. The assignment after the loop
    /// lands exactly on the requested weight, and a duration of 0 sets it at once.
    /// </summary>
    IEnumerator SetRightHandWeightRoutine(float weight, float duration)
    {
        float startWeight = rightHandWeight;
        float elapsedTime = 0;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            rightHandWeight = Mathf.Lerp(startWeight, weight, elapsedTime / duration);
            yield return null;
        }

        rightHandWeight = weight;
    }

    public void SetLeftHandWeight(float weight, float duration)
    {
        StartCoroutine(SetLeftHandWeightRoutine(weight, duration));
    }

    IEnumerator SetLeftHandWeightRoutine(float weight, float duration)
    {
        float startWeight = leftHandWeight;
        float elapsedTime = 0;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            leftHandWeight = Mathf.Lerp(startWeight, weight, elapsedTime / duration);
            yield return null;
        }

        leftHandWeight = weight;
    }

    public void SetLookAtTarget(Transform newTarget, float duration = 0f)
    {
        StartCoroutine(SetLookAtTargetRoutine(newTarget, duration));
    }

    IEnumerator SetLookAtTargetRoutine(Transform newTarget, float duration)
    {
        // The look-at transform is moved onto newTarget's position instead of being replaced by
        // it. newTarget is read every frame, so a moving target is tracked, and the default
        // duration of 0 snaps straight to it.
        Vector3 startPos = lookAtTargetTf.position;
        float elapsedTime = 0;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            lookAtTargetTf.position = Vector3.Lerp(startPos, newTarget.position, moveAnimCurve.Evaluate(elapsedTime / duration));
            yield return null;
        }
        
        lookAtTargetTf.position = newTarget.position;
    }

    public void SetLookAtWeight(float weight, float duration)
    {
        StartCoroutine(SetLookAtWeightRoutine(weight, duration));
    }

    IEnumerator SetLookAtWeightRoutine(float targetWeight, float duration)
    {
        float startWeight = lookAtWeight;
        float elapsedTime = 0;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;

            // Unlike the hand weights, the look-at weight follows moveAnimCurve, and the line
            // after the loop makes it end exactly on targetWeight.
            lookAtWeight = Mathf.Lerp(startWeight, targetWeight, moveAnimCurve.Evaluate(elapsedTime / duration));

            yield return null;
        }

        lookAtWeight = targetWeight;
    }
    #endregion
}
