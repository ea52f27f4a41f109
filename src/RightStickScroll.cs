/*
 * Scrolls a ScrollRect with the gamepad's right stick by overwriting its velocity every frame, so
 * releasing the stick sets the velocity to zero. Pushing up (positive y) produces a downward
 * velocity, and nothing happens while no gamepad is connected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class RightStickScroll : MonoBehaviour
{
    ScrollRect scrollRect;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }
    void Update()
    {
        if ( scrollRect == null || Gamepad.current == null )
        {
            return;
        }

        scrollRect.velocity = Vector3.down * Gamepad.current.rightStick.ReadValue().y * scrollRect.scrollSensitivity * 90;
    }
}
