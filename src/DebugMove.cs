/*
 * Moves this object across the horizontal plane using the asset's Move action, mapping input x and
 * y to world x and z at 5 units per second.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class DebugMove : MonoBehaviour
{
    [SerializeField] InputActionAsset inputActions;

    InputAction moveAction;

    void OnEnable()
    {
        moveAction = inputActions.FindAction("Move");
        moveAction.Enable();
    }

    void Update()
    {
        Vector2 input = moveAction.ReadValue<Vector2>();
        Vector3 move = new Vector3(input.x, 0f, input.y);

        transform.position += move * Time.deltaTime * 5f;
    }
}
