/*
 * Shows the crosshair canvas with its interaction icon and hold gauge. Each frame it hides the
 * canvas while control is locked, waits for the player object to exist, then shows the interact
 * icon whenever the player's interaction component has a selection.
 */
using UnityEngine;
using UnityEngine.UI;

/* 画面中央の☆とかエフェクトとかのUIを管理するクラス */
public class ReticleManager : SingletonMonoBehaviour<ReticleManager>
{
    [Header("Settings")]
    [SerializeField] GameObject canvasRoot;
    [SerializeField] GameObject reticleObj;
    [SerializeField] GameObject interactObj;
    [SerializeField] Image holdTimeImage;

    [HideInInspector]
    public ItemDetailUi itemDetailUi;

    PlayerInteract playerInteract;

    void Start()
    {
        itemDetailUi = GetComponent<ItemDetailUi>();
    }

    /// <summary>
    /// The canvas is only changed when it disagrees with the lock: active while locked hides it,
    /// and inactive while unlocked shows it again.
    /// </summary>
    void Update()
    {
        // 入力ロック中にゲーム画面に戻っても表示されないようにする
        if (canvasRoot.activeSelf == GeneralGameManager.IsLockControl) canvasRoot.SetActive(!GeneralGameManager.IsLockControl);
        if (!canvasRoot.activeSelf) return;

        // プレイヤー生成待ち
        if (playerInteract == null)
        {
            // The component is looked up once, after the player object appears, and then cached.
            if (ActiveGameManager.Instance.playerObject == null) return;

            playerInteract = ActiveGameManager.Instance.playerObject.GetComponent<PlayerInteract>();
        }

        // 相互作用可能状態ならインタラクトアイコン表示
        if (playerInteract.IsInteractableSelected)
        {
            interactObj.SetActive(true);
        }
        else
        {
            interactObj.SetActive(false);
        }
    }

    // ホールドアクション中のゲージ表示
    public void SetHoldFillAmount(float amount)
    {
        if (holdTimeImage != null) holdTimeImage.fillAmount = amount;
    }

    // レティクルキャンバス表示の一時的なオンオフ
    public void SetActiveCanvas(bool value)
    {
        // A value set here is overridden on the next Update if it disagrees with the control lock.
        canvasRoot.SetActive(value);
    }
}
