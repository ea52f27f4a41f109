/*
 * Plays an entry sound when a customer in the MovingToRegister state enters this trigger, and
 * skips it while the sound is still playing so that overlapping arrivals do not restart it.
 */
using UnityEngine;

public class EnterShopSound : MonoBehaviour
{
    [SerializeField] private AudioClip enterClip;
    [SerializeField] private AudioSource audioSource;

    private void Start()
    {
        audioSource.clip = enterClip;
        audioSource.loop = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Colliders without a Rigidbody are ignored, because the customer component is looked up
        // on the body.
        if (other.attachedRigidbody == null)
        {
            return;
        }

        if (other.attachedRigidbody.TryGetComponent(out CustomerController customer) == true &&
            customer.CurrentState == CustomerState.MovingToRegister &&
            audioSource.isPlaying == false)
        {
            audioSource.Play();
        }
    }
}
