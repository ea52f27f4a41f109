/*
 * Runs one checkout lane as a state machine. The lane is Available, then Reserved when a customer
 * books it, then PendingConfirmation while the shown order awaits accept or reject under a
 * countdown. It is OrderInProgress until the submitted items are judged or the order expires. Each
 * transition method returns silently unless the lane is in its expected state, and ReleaseLane
 * returns everything to Available. Events report each stage to listeners, and statistics are
 * counted at fixed points: customers on arrival, ordered items on acceptance, served items and
 * cash on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/* レジレーンの管理を行うクラス。順番待ちの列を管理する機能などは別クラスに分ける。 */
public class RegisterLane : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] CustomerController currentUser;
    /// <summary>
    /// Written only inside this class and read by IsLaneAvailable and the lane UI.
    /// </summary>
    public LaneStatus CurrentStatus { get; private set; }

    [Header("Register Setting")]
    public int laneId;
    public Transform waitPosTf;
    public Transform bagGrabIkPosTf;
    public Transform bagLookIkPosTf;
    public Transform purchaseIkPosTf;
    public Transform purchaseLookIkPosTf;
    public PaperBagSubmitPos paperBagSubmitPos;

    [Header("Audio")]
    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip purchaseSound;

    // 現在の注文書（お客さんから受け取ったもの）
    OrderSheet currentOrder;
    // 確認待ちの注文書（UI表示用）
    OrderSheet pendingOrder;
    // 注文受付までのタイマー
    ObscuredFloat confirmationTimer;

    // 注文が提示された時
    public event Action<RegisterLane, OrderSheet> OnOrderPending;
    // 注文が受理された時
    public event Action<RegisterLane> OnOrderAccepted;
    // 確認時間が終了した時
    public event Action<RegisterLane> OnConfirmationFinished;
    // 注文の精算が開始された時
    public event Action<OrderSheet> OnOrderStarted;
    // 注文の精算が完了した時（成功フラグ付き）
    public event Action<RegisterLane, OrderSheet, bool> OnOrderProcessed;

    public bool IsLaneAvailable => CurrentStatus == LaneStatus.Available;
    public OrderSheet CurrentOrder => currentOrder;
    /// <summary>
    /// The countdown in seconds. It is only decremented while PendingConfirmation, so in other
    /// states it keeps its last value.
    /// </summary>
    public float ConfirmationTimeRemain => confirmationTimer;

    void Awake()
    {
        currentOrder = null;
        currentUser = null;
        pendingOrder = null;
        CurrentStatus = LaneStatus.Available;
    }

    // お客さんの予約時
    public void ReserveForCustomer(CustomerController customer)
    {
        // A second reservation is ignored while the lane is not Available, so one customer holds
        // the lane at a time.
        if (CurrentStatus != LaneStatus.Available) return;

        CurrentStatus = LaneStatus.Reserved;
        currentUser = customer;
    }

    // お客さんが到着して注文書を受け渡した時
    public void ArriveAndShowOrder(OrderSheet order)
    {
        if (CurrentStatus != LaneStatus.Reserved) return;

        // 確認待ち状態に遷移（レジは光らないが、UIには通知されて注文書が表示される）
        CurrentStatus = LaneStatus.PendingConfirmation;
        pendingOrder = order;
        // Starts the countdown from the current balance data, which must already be set by
        // ResourceManager.SetDifficulty.
        confirmationTimer = ResourceManager.Instance.CurrentGameBalance.confirmTimeLimit;

        // 注文書受け渡し時点で客数をカウント（受付/拒否に関わらず）
        ActiveGameManager.Instance.AddTotalCustomer();

        OnOrderPending?.Invoke(this, pendingOrder);
    }

    // 受注時（UIのボタンやプレイヤーのインタラクトから呼ばれる）
    public void AcceptOrder()
    {
        if (CurrentStatus != LaneStatus.PendingConfirmation) return;

        CurrentStatus = LaneStatus.OrderInProgress;
        currentOrder = pendingOrder;
        // The order's time limit starts here through SetOrderStartTime, not at arrival, so
        // confirmation time does not count against it.
        currentOrder.status = OrderStatus.Waiting;
        currentOrder.SetOrderStartTime();  // 制限時間計測開始
        pendingOrder = null;

        // 提供個数をカウント（受注確認が通ったときのみ、精算成功/失敗に関わらず）
        ActiveGameManager.Instance.AddTotalOrderItems(currentOrder.requestedOrderItems.Count);

        // Accepted fires before Started, both after the state change, so handlers already see
        // OrderInProgress.
        OnOrderAccepted?.Invoke(this);
        OnOrderStarted?.Invoke(currentOrder);
    }

    // 拒否時
    public void RejectOrder()
    {
        if (CurrentStatus != LaneStatus.PendingConfirmation) return;

        // The customer is told first, then listeners, and only then is the lane cleared, because
        // ReleaseLane nulls currentUser.
        currentUser.OnOrderReject();
        OnConfirmationFinished?.Invoke(this);

        ReleaseLane();
    }

    // レジをリセットする時
    public void ReleaseLane()
    {
        // Drops the order, customer and pending order without raising any event; callers send
        // their own events first.
        currentOrder = null;
        currentUser = null;
        pendingOrder = null;
        CurrentStatus = LaneStatus.Available;
    }

    public void SetCustomer(CustomerController customer)
    {
        currentUser = customer;
    }

    // 商品を提出した時
    public void ProcessSubmittedItems(List<OrderMenuItem> submittedItems)
    {
        // Submissions are ignored unless an order is in progress.
        if (CurrentStatus != LaneStatus.OrderInProgress) return;

        // 注文リストと一致しているか判定
        if (IsOrderMatched(currentOrder, submittedItems))
        {
            // 提供商品をカウント（精算成功時のみ）
            ActiveGameManager.Instance.AddServedItems(submittedItems);
            OnOrderProcessed?.Invoke(this, currentOrder, true);
            // On success the lane stays OrderInProgress; Purchase pays out and releases it.
            currentUser.OnOrderSuccess();
        }
        else
        {
            OnOrderProcessed?.Invoke(this, currentOrder, false);
            currentUser.OnOrderFail();
            // Released before RecoveryBag runs, so the lane is already Available by then.
            ReleaseLane();

            // お客さんが価格が違うと判定した時は、おにぎりをパッキングしすぎて提出したものと判定し、レジ袋を回収する
            paperBagSubmitPos.RecoveryBag();
        }
    }

    // 注文が一致しているか比較する（商品ごとの数が合っているか）
    ObscuredBool IsOrderMatched(OrderSheet order, List<OrderMenuItem> items)
    {
        // Different totals fail at once. Otherwise items are grouped by their own equality and
        // counted per kind. Requested A,A,B against submitted A,B,B both hold three items, but
        // A:2,B:1 versus A:1,B:2 differ at A, so the match fails.
        if (order.requestedOrderItems.Count != items.Count) return false;

        var reqCounts = order.requestedOrderItems.GroupBy(item => item).ToDictionary(g => g.Key, g => g.Count());
        var subCounts = items.GroupBy(item => item).ToDictionary(g => g.Key, g => g.Count());

        // With equal totals and equal kind counts, checking every requested kind for an equal
        // count also rules out extra kinds.
        if (reqCounts.Count != subCounts.Count) return false;

        foreach (var pair in reqCounts)
        {
            if (!subCounts.ContainsKey(pair.Key) || subCounts[pair.Key] != pair.Value)
                return false;
        }
        return true;
    }

    void PlayPurchaseSound()
    {
        // With no clip assigned the purchase is silent.
        if (purchaseSound != null)
        {
            audioSource.PlayOneShot(purchaseSound);
        }
    }

    // 精算時
    public void Purchase()
    {
        PlayPurchaseSound();

        // 招き猫による売上アップを反映して現金を取得
        int reward = Mathf.CeilToInt((int)currentOrder.TotalPrice * BonusManager.Instance.ManekinekoPriceBoost);
        // The price is multiplied by the boost and rounded up: a price of 301 with a boost of 1.25
        // gives 376.25, paid as 377. Session stats and save data each receive the same amount.
        ActiveGameManager.Instance.AddCashStats(reward);
        SaveDataBridge.AddCash(reward);
        
        // Experience is a flat amount per successful order from the balance data, added to both
        // stats and save data.
        ActiveGameManager.Instance.AddExpStats(ResourceManager.Instance.CurrentGameBalance.orderSuccessExp);
        SaveDataBridge.AddExp(ResourceManager.Instance.CurrentGameBalance.orderSuccessExp);

        // Skips the shop level refresh when no status UI instance exists.
        StatusUi.Instance?.UpdateShopLv();

        // 精算が終わったらレジをリセットする
        ReleaseLane();
    }

    void Update()
    {
        switch (CurrentStatus)
        {
            // The countdown uses Time.deltaTime, so it stops while a single-player pause sets
            // timeScale to zero.
            case LaneStatus.PendingConfirmation:
                // 制限時間を減らして、制限時間がゼロならば注文を自動で拒否する
                confirmationTimer -= Time.deltaTime;
                // At zero or below the customer is told, listeners get OnConfirmationFinished as
                // with a rejection, then the lane is freed.
                if (confirmationTimer <= 0)
                {
                    // 客の状態変化を通知して、レジをリセットする
                    currentUser.OnOrderTimeOver();
                    OnConfirmationFinished?.Invoke(this);
                    ReleaseLane();
                }
                break;
            case LaneStatus.OrderInProgress:
                // 注文の制限時間を過ぎたら精算失敗とする
                if (currentOrder != null && currentOrder.IsExpired())
                {
                    // An expired order sends the same failed-process event as a wrong submission,
                    // so the display clears either way.
                    OnOrderProcessed?.Invoke(this, currentOrder, false);
                    currentUser.OnOrderTimeOver();
                    ReleaseLane();
                }
                break;
        }
    }
}
