/*
 * Describes one customer order: its ID, the items to deliver, a time limit and a start time taken
 * from Time.time when the order is built or reset. IsExpired compares the current time with start
 * plus limit, and TotalPrice sums the item prices on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class OrderSheet
{
    public ObscuredInt orderId; // 注文を識別するためのID
    public List<OrderMenuItem> requestedOrderItems; // 提出すべき商品のリスト

    // 制限時間を管理するための項目
    public ObscuredFloat timeLimit; // 制限時間（秒）
    public ObscuredFloat orderStartTime; // 注文が開始された時の時間 (Time.time)
    public OrderStatus status; // 注文の状況

    /// <summary>
    /// Recomputed on every read, and a null or empty item list gives 0; for example, items priced
    /// 120 and 150 give 270.
    /// </summary>
    public ObscuredInt TotalPrice =>
        (requestedOrderItems != null && requestedOrderItems.Any()) ? requestedOrderItems.Sum(item => item.price) : 0;

    // コンストラクタ
    public OrderSheet(ObscuredInt id, List<OrderMenuItem> items, ObscuredFloat limit)
    {
        orderId = id;
        requestedOrderItems = items;
        timeLimit = limit;
        // Time.time stops while timeScale is 0, so paused time does not count against the limit.
        orderStartTime = Time.time; // 現在の時刻を記録
        status = OrderStatus.Waiting;
    }

    // 注文の内容をセットする
    public void SetOrder(ObscuredInt id, List<OrderMenuItem> items, ObscuredFloat limit)
    {
        orderId = id;
        requestedOrderItems = items;
        timeLimit = limit;
        orderStartTime = Time.time; // 現在の時刻を記録
        status = OrderStatus.Waiting;
    }

    // 注文が始まった時間をセットする
    public void SetOrderStartTime()
    {
        // Restarts the timer without changing the items or the status.
        orderStartTime = Time.time;
    }

    // 制限時間が切れたかどうかを判定する
    public ObscuredBool IsExpired()
    {
        // The comparison is strictly greater, so at exactly start plus limit the order is still
        // live; for example, start 10 with limit 30 expires once Time.time passes 40.
        return Time.time > orderStartTime + timeLimit;
    }
}
