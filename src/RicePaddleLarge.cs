/*
 * Holds a count of rice kept between 0 and 3, shown by one rice ball object that is hidden at zero
 * and grows with the count.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Can hold up to 3 rice balls.
/// </summary>
public class RicePaddleLarge : MonoBehaviour
{
    [Header("Status")]
    public ObscuredInt riceAmount;

    [Header("Settings")]
    [SerializeField] private GameObject riceBallObj;
    [SerializeField] private AudioClip addRiceSound;
    private const int MAX_RICE_AMOUNT = 3;

    public bool IsFull => riceAmount >= MAX_RICE_AMOUNT;
    public bool IsEmpty => riceAmount <= 0;
    public int RemainingAmountToMax => MAX_RICE_AMOUNT - riceAmount;

    // ── Public ────────────────────────────────────────────────────────────

    public void AddRice(int amount)
    {
        // Clamped so negative amounts can remove rice; the sound plays whenever some rice remains
        // afterwards, including after a removal.
        riceAmount = Mathf.Clamp(riceAmount + amount, 0, MAX_RICE_AMOUNT);
        if (riceAmount > 0)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(addRiceSound);
        }
        UpdateVisuals();
    }

    /// <summary>Empties the paddle.</summary>
    public void ResetState()
    {
        riceAmount = 0;
        UpdateVisuals();
    }

    void UpdateVisuals()
    {
        riceBallObj.SetActive(riceAmount > 0);
        // Scale is 0.7 plus 0.3 per unit: 1 gives 1.0, 2 gives 1.3 and 3 gives 1.6.
        riceBallObj.transform.localScale = Vector3.one * (0.7f + 0.3f * riceAmount);
    }
}
