/*
 * Assigns register lanes to arriving customers and builds their random orders. Once save data has
 * loaded, Start filters the master menu by shop level into the available list, and
 * GenerateRandomOrder draws from that list. Lane reservation is throttled by nextAvailableTime,
 * which moves forward by the balance's ComingShopInterval on each successful reservation. Item
 * submissions and lane lookups are routed to lanes by laneId, not by list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 顧客の注文とレジの割り当てを管理するシングルトンクラス
/// </summary>
public class CustomerOrderManager : SingletonMonoBehaviour<CustomerOrderManager>
{
    // --- 状態 ---
    [Header("Status")]
    [SerializeField] private ObscuredFloat nextAvailableTime; // メニューを選べるようになる時刻
    /// <summary>
    /// Filled by UpdateUnlockedMenuList; UpdateUnlockedMenuList is called only from Start in this
    /// class.
    /// </summary>
    [SerializeField] private List<OrderMenuItem> availableMenuItems; // 現在の解禁状況に応じたメニュー

    // --- マスタデータ ---
    [Header("Master Data")]
    [SerializeField] private List<OrderMenuItem> masterMenuList; // アセットから取得したメニュー一覧

    // --- シーン上の参照 ---
    [Header("Settings")]
    [SerializeField] private List<RegisterLane> registerLanes; // 管理するレジレーン

    /// <summary>
    /// Starts at 1 and is post-incremented in GenerateRandomOrder, so the first order gets ID 1,
    /// the next gets 2, and so on for the life of this component.
    /// </summary>
    private ObscuredInt nextOrderId = 1; // 次の注文IDを管理するカウンター

    private System.Collections.IEnumerator Start()
    {
        // Waiting here delays the menu filter until the shop level can be read from save data.
        yield return new WaitUntil(() => SaveDataBridge.isDataLoaded);

        // ゲーム開始時に解禁されているメニューをリストアップ
        UpdateUnlockedMenuList();
    }

    /// <summary>
    /// 解禁されているメニューリストを更新する
    /// </summary>
    private void UpdateUnlockedMenuList()
    {
        int currentShopLevel = SaveDataBridge.ShopLv;
        // Items whose unlockShopLevel equals the current level are included: at shop level 3,
        // items requiring 1, 2 or 3 are available, and one requiring 4 is not.
        availableMenuItems = masterMenuList.Where(item => item.unlockShopLevel <= currentShopLevel).ToList();
    }

    /// <summary>
    /// 空いているレジを探し、客に予約する
    /// </summary>
    /// <returns>予約できたレジ(RegisterLane)。なければnull。</returns>
    public RegisterLane FindAndReserveAvailableLane(CustomerController customer)
    {
        // 準備時間中は空きレジがないと判定
        if (Time.time < nextAvailableTime) return null;

        // Takes the first free lane in list order, so lanes earlier in registerLanes fill first.
        RegisterLane availableLane = registerLanes.FirstOrDefault(lane => lane.IsLaneAvailable);

        // The cooldown advances only when a lane is actually reserved; for example, at Time.time
        // 10 with an interval of 5, no lane is handed out until time 15, even if other lanes are
        // free.
        if (availableLane != null)
        {
            // 次の準備可能時刻を更新
            nextAvailableTime = Time.time + SingletonMonoBehaviour<ResourceManager>.
                Instance.CurrentGameBalance.ComingShopInterval;

            // レジに顧客を予約状態にする
            availableLane.ReserveForCustomer(customer);
            
            return availableLane;
        }
        return null;
    }

    /// <summary>
    /// 顧客がいるかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsCustomerExists()
    {
        // True when at least one lane is occupied or reserved; an empty lane list gives false.
        return registerLanes.Any(lane => !lane.IsLaneAvailable);
    }

    /// <summary>
    /// ランダムな注文シートを生成する
    /// </summary>
    /// <returns></returns>
    public OrderSheet GenerateRandomOrder()
    {
        var requestedItems = new List<OrderMenuItem>();

        // 注文する品目の数を難易度設定から決定
        int orderCount =
            SingletonMonoBehaviour<ResourceManager>.Instance.difficultySettings.
            GetRandomOrderItemCount();

        // メニューのタイプでフィルタリング
        var onigiriItems = availableMenuItems.Where(item => item.itemType == OrderMenuItemType.Onigiri).ToList();
        // タイプ「おにぎり」のアイテム
        if (onigiriItems.Any())
        {
            // The first item comes from onigiri-type items whenever any are unlocked, so each
            // order leads with one when possible; the int overload of Random.Range excludes its
            // upper bound.
            requestedItems.Add(onigiriItems[Random.Range(0, onigiriItems.Count)]);
        }
        else
        {
            // おにぎりが一つもなければ、メニュー全体からランダムに選ぶ
            requestedItems.Add(availableMenuItems[Random.Range(0, availableMenuItems.Count)]);
        }

        // アイテムの要求数が２以上の場合
        for (int i = 1; i < orderCount; i++)
        {
            // The remaining items come from the whole available menu and may repeat; with
            // orderCount 3 the loop adds two more, and with a count of 1 or less it adds none,
            // leaving only the first item.
            requestedItems.Add(availableMenuItems[Random.Range(0, availableMenuItems.Count)]);
        }

        // 選択したアイテムを注文済みとして記録する
        SingletonMonoBehaviour<ActiveGameManager>.Instance.AddOrderedItems(requestedItems);

        // Post-increment: the sheet gets the current value and the counter moves on.
        var id = nextOrderId++;
        // The time limit is read from the current game balance at creation, so later balance
        // changes do not affect this order.
        return new OrderSheet(id, requestedItems, SingletonMonoBehaviour<ResourceManager>.
            Instance.CurrentGameBalance.waitTimeLimit);
    }


    /// <summary>
    /// 指定されたレジに、指定された商品リストを提出する
    /// </summary>
    public void SubmitItemsToLane(int laneId, List<OrderMenuItem> submittedItems)
    {
        // The lane itself judges whether the submitted items are correct.
        var targetLane = registerLanes.FirstOrDefault(lane => lane.laneId == laneId);
        // 注文を提出して、正誤を確認してもらう
        targetLane.ProcessSubmittedItems(submittedItems);
    }

    /// <summary>
    /// 管理している全てのレジを返す（外部からの参照用）
    /// </summary>
    public IEnumerable<RegisterLane> GetAllLanes()
    {
        // Returns the live list itself, not a copy.
        return registerLanes;
    }

    /// <summary>
    /// 指定されたIDのレジを返す
    /// </summary>
    /// <param name="laneId">注文を提出するレジのID</param>
    /// <returns></returns>
    public RegisterLane GetLaneById(int laneId)
    {
        return registerLanes.FirstOrDefault(lane => lane.laneId == laneId);
    }

    /// <summary>
    /// Searches the full master list, not the unlocked subset, so it also finds items above the
    /// current shop level; it returns null when nothing matches.
    /// </summary>
    public OrderMenuItem GetOrderMenuItemByOnigiriType(OnigiriType onigiriType)
    {
        return masterMenuList.FirstOrDefault(item =>
            item.itemType == OrderMenuItemType.Onigiri && item.onigiriType == onigiriType);
    }
}
