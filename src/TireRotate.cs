/*
 * Estimates this object's velocity from its change in position each frame. It spins every tire
 * transform about its local x axis in proportion to the forward (local z) speed.
 */
using UnityEngine;

/// <summary>
///　物理的移動速度から、タイヤの回転速度を算出し、回転させる
/// </summary>
public class TireRotate : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private Vector3 localVelocity;

    [Header("Settings")]
    [SerializeField] private float rotateSpeed = 10f;
    [SerializeField] private Transform[] tireTfs;
    private Vector3 prePos;

    private void Start()
    {
        prePos = transform.position;
    }

    private void Update()
    {
        // A frame with no time passing (paused) gives no velocity.
        if (Time.deltaTime <= 0f) return;

        // --------------------
        // ① ワールド速度
        // --------------------
        Vector3 velocity = (transform.position - prePos);
        // When deltaTime is zero, the early return leaves prePos unchanged, so movement during
        // paused frames is counted in the next running frame.
        prePos = transform.position;

        // --------------------
        // ② ローカル速度に変換
        // --------------------
        localVelocity = transform.InverseTransformDirection(
            velocity / Time.deltaTime);

        // Degrees per frame are localVelocity.z × rotateSpeed × deltaTime. Moving forward at 2
        // units per second with rotateSpeed 10 turns each tire 20 degrees per second, and moving
        // backward turns them the other way.
        foreach (Transform tireTf in tireTfs)
        {
            // タイヤに回転を加える
            tireTf.Rotate(Vector3.right, localVelocity.z * rotateSpeed * Time.deltaTime);
        }
    }
}
