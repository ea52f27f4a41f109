/*
 * Rewrites the cash label every frame from the saved current cash, with a yen sign and thousands
 * separators.
 */
using TMPro;
using UnityEngine;
public class CurrentCashText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI cashText;
    private void Update()
    {
        if (cashText != null)
        {
            cashText.text = "￥" + SaveDataBridge.CurrentCash.ToString("N0");
        }
    }
}
