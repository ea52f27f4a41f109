/*
 * Runs the active play session: once save data is ready, it restores saved placed objects, starts
 * the game, and then tracks play time and the day's totals of cash, experience, rating, water and
 * electricity time, customers and ordered items. Other systems feed those totals through the Add
 * methods, and the cash, experience and rating ones also show a popup on the status UI. Opening
 * the shop also starts the day clock in DayTimeManager, and each open or close raises OnOpenShop
 * or OnCloseShop. Start fixes the order: wait for SaveDataBridge, load a Normal game if no save is
 * valid, restore objects, then StartGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ActiveGameManager : SingletonMonoBehaviour<ActiveGameManager>
{
    //====ステータス情報====
    [Header("Status")]
    public ObscuredBool isGameActive;
    public ObscuredBool isShopOpen;
    /// <summary>
    /// Becomes true when StoreObjectStates ends, including when there was nothing to restore.
    /// </summary>
    public bool isStoreObjectStatesCompleted;
    /// <summary>
    /// Copy of SaveDataBridge.ShopLv taken in StartGame, so it keeps the level the day began with
    /// even if ShopLv changes later.
    /// </summary>
    public ObscuredInt shopLvOnDayStart;
    /// <summary>
    /// Seconds of play, reset to zero by StartGame and advanced in Update only while the game is
    /// active and a player object is set.
    /// </summary>
    public ObscuredFloat playTime;
    public GameObject playerObject;

    //==その日の計算式==
    [Header("Day Stats")]
    public ObscuredFloat waterUseTimeInDay;
    public ObscuredFloat electricUseTimeInDay;
    public ObscuredInt useCashInDay;
    public ObscuredInt earnCashInDay;
    public ObscuredInt earnExpInDay;
    public ObscuredFloat ratingChangeInDay;
    public ObscuredInt totalCustomer;
    public ObscuredInt totalOrderItems;

    /// <summary>
    /// Per-item counts of how often each menu item was ordered or served, filled by AddOrderedItems
    /// and AddServedItems and merged by GetItemOrderServeStats.
    /// </summary>
    private readonly Dictionary<OrderMenuItem, ObscuredInt> orderedItemCounts = new();
    private readonly Dictionary<OrderMenuItem, ObscuredInt> servedItemCounts = new();

    //===設定情報===
    [Header("Settings")]
    public Transform spawnPosTf;
    public Transform releaseDisablePosTf;
    [SerializeField] private CanvasGroup[] canvasGroups;//操作制限が必要なCanvas群

    /// <summary>
    /// True only when the shop flag is set and DayTimeManager's clock runs; OpenShop sets both, but
    /// the clock also stops on its own when the day's time runs out.
    /// </summary>
    public bool IsShopOpenAndOpenTime => isShopOpen && SingletonMonoBehaviour<DayTimeManager>.Instance.isDayTimeActive;

    private IEnumerator Start()
    {
        // Everything below reads save values, so it must not run before SaveDataBridge has
        // initialized.
        yield return new WaitUntil(() => SaveDataBridge.isInitialized);
        yield return null;
        // Without a valid active save, a Normal-difficulty game is loaded so later SaveDataBridge
        // reads have data.
        if (!SaveDataBridge.IsActiveSaveDataValid)
        {
            ResourceManager.Instance.SetDifficulty(GameDifficulty.Normal);
            SaveDataBridge.LoadGame();
        }
        yield return null;

        // Objects are restored before StartGame, which then locks the pointer and resets the day's
        // totals.
        StoreObjectStates();
        StartGame();
    }

    // Update is called once per frame
    void Update()
    {
        // When the game is inactive or there is no player, play time stops and the pointer is
        // released for mouse users; with a gamepad the lock is left unchanged.
        if (isGameActive && playerObject != null)
        {
            playTime += Time.deltaTime;
        }
        else //非アクティブな場合はロックを解除する
        {
            if (!SingletonMonoBehaviour<GeneralGameManager>.Instance.isUseGamepad && MousePointerManager.isLock)
                MousePointerManager.Unlock(false);
        }
    }

    /// <summary>
    /// Turns input on or off for every canvas group listed in the inspector in one call.
    /// </summary>
    public void SetInteractable(bool isEnable)
    {
        for (int i = 0; i < canvasGroups.Length; i++)
        {
            canvasGroups[i].interactable = isEnable;
        }
    }


    public void StartGame()
    {
        isGameActive = true;
        GeneralGameManager.isLockControl = false;
        MousePointerManager.Lock();

        playTime = 0;
        ResetDayStats();
        // Shop level is read after the day's totals are cleared, at the moment the game starts.
        shopLvOnDayStart = SaveDataBridge.ShopLv;

        SingletonMonoBehaviour<SoundManager>.Instance.PlayDefaultMusic();
    }

    public void ResetDayStats()
    {
        waterUseTimeInDay = 0;
        electricUseTimeInDay = 0;
        useCashInDay = 0;
        earnCashInDay = 0;
        earnExpInDay = 0;
        ratingChangeInDay = 0;

        totalCustomer = 0;
        totalOrderItems = 0;
    }

    public void AddCashStats(ObscuredInt value)
    {
        // Zero is ignored and shows no popup. The popup gets the signed value, but both totals
        // grow: -300 adds 300 to useCashInDay, and +300 adds 300 to earnCashInDay.
        if (value == 0) return;

        //画面上の現金表記を更新
        SingletonMonoBehaviour<StatusUi>.Instance.ShowCashPopup(value);

        //統計用に加算
        if (value < 0)
        {
            //減っている時は使った現金に加算し、符号を反転する
            useCashInDay -= value;
        }
        else
        {
            earnCashInDay += value;
        }
    }

    public void AddExpStats(ObscuredInt value)
    {
        if (value == 0) return;

        earnExpInDay += value;
        SingletonMonoBehaviour<StatusUi>.Instance.ShowExpPopup(value);
    }

    public void AddRatingStats(ObscuredFloat value)
    {
        // Unlike cash, a negative rating change is added as is, so ratingChangeInDay is a net sum:
        // +0.5 then -0.2 gives 0.3.
        if (value == 0) return;

        ratingChangeInDay += value;
        SingletonMonoBehaviour<StatusUi>.Instance.ShowRatingPopup(value);
    }

    public void AddWaterUseTime()
    {
        // Adds only this frame's duration, so calling it on every frame while water is in use sums
        // seconds of use.
        waterUseTimeInDay += Time.deltaTime;
    }

    public void AddElectricUseTime()
    {
        // Same per-frame accumulation as AddWaterUseTime, for electricity.
        electricUseTimeInDay += Time.deltaTime;
    }

    public void AddTotalCustomer()
    {
        totalCustomer++;
    }

    public void AddTotalOrderItems(ObscuredInt value)
    {
        // Zero and negative amounts are ignored, so the total can only grow.
        if (value <= 0) return;

        totalOrderItems += value;
    }

    public void AddOrderedItems(IEnumerable<OrderMenuItem> items)
    {
        if (items == null) return;

        // Each non-null entry adds one to its item's count, so a list holding the same item twice
        // counts it twice; a null list or null entries are skipped.
        foreach (OrderMenuItem item in items)
        {
            if (item == null) continue;
            if (orderedItemCounts.TryGetValue(item, out ObscuredInt current))
            {
                orderedItemCounts[item] = current + 1;
            }
            else
            {
                orderedItemCounts[item] = 1;
            }
        }
    }

    public void AddServedItems(IEnumerable<OrderMenuItem> items)
    {
        if (items == null) return;

        foreach (OrderMenuItem item in items)
        {
            if (item == null) continue;
            if (servedItemCounts.TryGetValue(item, out ObscuredInt current))
            {
                servedItemCounts[item] = current + 1;
            }
            else
            {
                servedItemCounts[item] = 1;
            }
        }
    }

    public List<ItemOrderServeStat> GetItemOrderServeStats()
    {
        List<ItemOrderServeStat> stats = new();
        // The union covers items that were only ordered or only served; a missing side reads as 0,
        // so an item ordered twice and never served gives ordered 2, served 0. List order follows
        // the HashSet and is not sorted.
        HashSet<OrderMenuItem> allKeys = new(orderedItemCounts.Keys);
        allKeys.UnionWith(servedItemCounts.Keys);

        foreach (OrderMenuItem item in allKeys)
        {
            int ordered = orderedItemCounts.TryGetValue(item, out ObscuredInt orderedCount) ? (int)orderedCount : 0;
            int served = servedItemCounts.TryGetValue(item, out ObscuredInt servedCount) ? (int)servedCount : 0;
            stats.Add(new ItemOrderServeStat
            {
                item = item,
                ordered = ordered,
                served = served,
            });
        }

        return stats;
    }

    public class ItemOrderServeStat
    {
        public OrderMenuItem item;
        public int ordered;
        public int served;
    }


    public void UnstackPlayer()
    {
        // Without a player nothing happens; otherwise the player is moved to the spawn point's
        // position and rotation.
        if (playerObject == null) return;

        playerObject.transform.SetPositionAndRotation(spawnPosTf.position, spawnPosTf.rotation);
    }

    public void OpenShop()
    {
        // A second open is ignored, so the day clock start and OnOpenShop happen once per opening.
        if (isShopOpen) return;

        isShopOpen = true;

        // 時間もアクティブにする
        SingletonMonoBehaviour<DayTimeManager>.Instance.SetTimeActive(true);
        OnOpenShop?.Invoke();
    }

    public void CloseShop()
    {
        //店内にまだ客がいる場合は開店時間を終了できない
        if (SingletonMonoBehaviour<CustomerOrderManager>.Instance.IsCustomerExists())
        {
            // This check comes before the open flag, so while customers remain the message shows
            // and neither the flag nor the event changes.
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                (ResourceManager.Instance.localizeData.GetLocalizedText("msg.cant_close_customer_exists"), true);
            return;
        }

        if (!isShopOpen) return;

        isShopOpen = false;
        OnCloseShop?.Invoke();
    }

    public void ToggleShopOpen()
    {
        if (isShopOpen)
        {
            CloseShop();
        }
        else
        {
            OpenShop();
        }
    }

    /// <summary>
    /// Both are raised after the flag has changed: open only on a closed-to-open change, close only
    /// on an open-to-closed change with no customers left.
    /// </summary>
    public event Action OnOpenShop;
    public event Action OnCloseShop;


    //保存された状態に戻す
    public void StoreObjectStates()
    {
        //データがない場合は何もしない
        if (string.IsNullOrEmpty(SaveDataBridge.ObjectStateJson))
        {
            // No saved data still counts as finished.
            isStoreObjectStatesCompleted = true;
            return;
        }

        // 保存された状態をデシリアライズ
        List<SerializableObjectState> objectStateList = JsonUtility.FromJson<SaveDataBridge.Serialization<SerializableObjectState>>(SaveDataBridge.ObjectStateJson).ToList();

        // シーン上にある dontInstantiateOnLoad フラグが立ったオブジェクトを辞書化
        Dictionary<string, SavableObject> sceneObjectDict = FindObjectsByType<SavableObject>(FindObjectsSortMode.None)
            .Where(savable => savable.toolData != null && savable.toolData.dontInstantiateOnLoad)
            .ToDictionary(savable => savable.UniqueID, savable => savable);

        // Scene objects whose ToolData has dontInstantiateOnLoad are keyed by UniqueID, which must
        // not repeat among them because ToDictionary throws on a duplicate key. Each saved state
        // then loads its ToolData from Resources by toolDataPath; a state whose ToolData cannot be
        // loaded is logged and skipped.
        foreach (SerializableObjectState objectState in objectStateList)
        {
            ToolData loadedToolData = Resources.Load<ToolData>(objectState.toolDataPath);
            if (loadedToolData == null)
            {
                Debug.LogWarning($"ToolData not found at path: {objectState.toolDataPath}");
                continue;
            }

            // Flagged tools already exist in the scene, so the state goes to the object with the
            // same id; removing it means a second state with that id finds nothing, and a saved id
            // with no scene object is dropped.
            if (loadedToolData.dontInstantiateOnLoad)
            {
                // シーンに既に存在している dontInstantiateOnLoad オブジェクトを再利用（リストから除外）
                if (sceneObjectDict.TryGetValue(objectState.uniqueId, out var existing))
                {
                    existing.ApplyState(objectState);
                    sceneObjectDict.Remove(objectState.uniqueId); // 再利用するのでリストから除く
                }
            }
            else
            {
                // 通常の設置物は prefab から新規生成
                if (loadedToolData.toolPrefab != null)
                {
                    // Other tools are rebuilt from their prefab, one new instance per saved state;
                    // a ToolData without a prefab skips the state.
                    var instance =
                        Instantiate(loadedToolData.toolPrefab).GetComponent<SavableObject>();
                    instance?.ApplyState(objectState);
                }
            }
        }

        //残った dontInstantiateOnLoad オブジェクトは初期化を行わず放置するだけ

        isStoreObjectStatesCompleted = true;
    }

}
