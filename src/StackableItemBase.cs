/*
 * Implements a counted stack of items whose single-item component is T; the player takes pieces
 * out or puts matching pieces and stacks in. Awake starts the stack full, and SavableObject's
 * OnApplyState/OnGetState events then load and store the count while the object is enabled.
 * Interact and OnPointed sort the held item the same way (none, cooked, single T, another stack of
 * the same T), so the action and its on-screen prompt agree. Every count change goes through
 * SetAmount, which clamps, refreshes the visible models, and replaces or destroys this object when
 * the count reaches zero or drops to one.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スタックアイテムの基底クラス
/// </summary>
public abstract class StackableItemBase<T> : IStackableItem where T : Component
{
    /// <summary>
    /// 総数（派生クラスで設定）
    /// </summary>
    public abstract int MaxAmount { get; }

    /// <summary>
    /// Reads the serialized amount field, so it is the same value that SetAmount clamps and
    /// LoadState writes.
    /// </summary>
    public override ObscuredInt CurrentAmount => amount;

    /// <summary>
    /// 各種状態
    /// </summary>
    [Header("Status")]
    [SerializeField] protected ObscuredInt amount;

    /// <summary>
    /// 重ねて置けるときのガイドキー
    /// </summary>
    [SerializeField] protected string stackGuideKey = "guide.place_on_top";

    /// <summary>
    /// Only the y component is used: the guide rises by y per item, e.g. 5 items × 0.008 puts it at
    /// local height 0.04.
    /// </summary>
    [SerializeField] private Vector3 stackGuideStep = new Vector3(0, 0.008f, 0);

    /// <summary>
    /// Space left before the cap, e.g. MaxAmount 10 with amount 7 gives 3; Interact uses it to
    /// limit a stack-to-stack transfer.
    /// </summary>
    public ObscuredInt RemainingForMax => MaxAmount - amount;

    /// <summary>
    /// Fraction of the cap that is filled, clamped to 0..1; 3 of 12 gives 0.25.
    /// </summary>
    public float AmountRate => Mathf.Clamp01((int)CurrentAmount / (float)MaxAmount);

    /// <summary>
    /// スタックの生成アイテムのPrefab
    /// </summary>
    [Header("Stack Settings")]
    [SerializeField] protected GameObject spawnItemPrefab;

    /// <summary>
    /// Played when a single item is taken out of the stack.
    /// </summary>
    [SerializeField] protected AudioClip spawnSound;
    
    /// <summary>
    /// Played when a single item or another stack is put into this one, and by PlayPutInSound.
    /// </summary>
    [SerializeField] protected AudioClip putinSound;

    /// <summary>
    /// Model i is shown only while i &lt; CurrentAmount, so list order is the order in which pieces
    /// appear.
    /// </summary>
    [Tooltip("標準のスタック表示方法")]
    [SerializeField] private List<GameObject> stackModelObjects;

    /// <summary>
    /// When set, a stack that goes from more than one down to exactly one is swapped for
    /// spawnItemPrefab.
    /// </summary>
    [Header("Single Item Transition")]
    [Tooltip("amountが1つになった時に単体Prefabに置き換えるか")]
    [SerializeField] private bool replaceWhenOneLeft = false;

    /// <summary>
    /// When assigned, an empty stack becomes this prefab instead of being destroyed.
    /// </summary>
    [Header("Replace When Zero Amount")]
    [Tooltip("差し替え専用のPrefab指定")]
    [SerializeField] private GameObject replaceItemPrefab;

    /// <summary>
    /// Moved to the current stack height in OnPointed so the guide sits on top of the pile.
    /// </summary>
    [Header("Stack Guide")]
    [SerializeField] private Transform stackGuideObjTf;

    /// <summary>
    /// コンポーネント
    /// </summary>
    protected SavableObject savableObject;
    /// <summary>
    /// Receives the count as Param1 and the interaction prompt keys.
    /// </summary>
    protected ItemStatus itemStatus;
    /// <summary>
    /// Used to destroy the stack when it empties and to check whether the player is holding it.
    /// </summary>
    protected GrabbableItem grabbableItem;

    /// <summary>
    /// giveしたときの音
    /// </summary>
    public AudioClip PutInSound => putinSound;

    /// <summary>
    /// Prefab for a single piece, which Interact spawns into the player's hand.
    /// </summary>
    public override GameObject SpawnItemPf => spawnItemPrefab;

    /// <summary>
    /// True once amount reaches MaxAmount; other items check it before adding to this stack.
    /// </summary>
    public bool IsFull => (int)amount >= MaxAmount;

    /// <summary>
    /// Components are cached before the count is set, because SetAmount and UpdateStackVisuals rely
    /// on them later.
    /// </summary>
    protected virtual void Awake()
    {
        savableObject = GetComponent<SavableObject>();
        itemStatus = GetComponent<ItemStatus>();
        grabbableItem = GetComponent<GrabbableItem>();

        // Every stack starts full; a saved count replaces this value later through LoadState.
        amount = MaxAmount;
        // Shows the models for the starting count straight away.
        UpdateStackVisuals();
    }

    /// <summary>
    /// Save hooks are attached only when a SavableObject exists, so stacks without one keep their
    /// starting count.
    /// </summary>
    protected virtual void OnEnable()
    {
        // Without a SavableObject the stack neither saves nor loads its count.
        if (savableObject != null)
        {
            // OnApplyState writes the saved count into this stack, and OnGetState copies the count
            // back for saving.
            savableObject.OnApplyState += LoadState;
            savableObject.OnGetState += SetStateToSavable;
        }
    }

    /// <summary>
    /// Detaches the same two handlers, so a disabled stack does not take part in saving or loading.
    /// </summary>
    protected virtual void OnDisable()
    {
        // Mirrors the null check in OnEnable.
        if (savableObject != null)
        {
            // Removing the handlers stops the event from calling into a stack that is disabled or
            // being destroyed.
            savableObject.OnApplyState -= LoadState;
            savableObject.OnGetState -= SetStateToSavable;
        }
    }

    /// <summary>
    /// Refreshes the models again in Start, using the current count.
    /// </summary>
    protected virtual void Start()
    {
        // The count may have been set or loaded since Awake ran.
        UpdateStackVisuals();
    }

    /// <summary>
    /// Copies the count into the status display on every frame, so the number shown follows any
    /// change.
    /// </summary>
    protected virtual void Update()
    {
        // The status component is optional here; without it nothing is displayed.
        if(itemStatus != null)
        {
            // Param1 holds the count as text.
            itemStatus.Param1 = amount.ToString();
        }
    }

    /// <summary>
    /// インタラクト時処理
    /// </summary>
    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        // Base behaviour runs first, before any change to the count.
        base.Interact(playerGrabbedItem);

        // 手持ちなし
        if (playerGrabbedItem == null)
        {
            // スタック数が足りない場合解除
            if (CurrentAmount <= 0) return;

            // Prefabが未指定時
            if (spawnItemPrefab == null) return;

            // 単体Prefabを生成
            GameObject singleItemObj
                = Instantiate(spawnItemPrefab, transform.position, transform.rotation);

            // オブジェクトを持たせる
            GrabbableItem grabbableItem = singleItemObj.GetComponent<GrabbableItem>();
            // The new piece is put into the player's hand before the count drops. If this was the
            // last piece, that drop reaches 0 and SetAmount replaces or destroys this stack.
            grabbableItem?.ForceGrabbing(true);

            // スタック数を減らす
            AddAmount(-1);

            // 効果音再生
            if (spawnSound != null)
            {
                // The sound plays only when a clip is assigned.
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(spawnSound);
            }
        }
        // 手持ちアリ
        else
        {
            // 調理済みのアイテムは返却不可
            if (playerGrabbedItem.TryGetComponent<CookableItem>(out var cookableItem) &&
                cookableItem.IsCooked)
            {
                // A cooked item is refused before any type check, so even a cooked T cannot be
                // returned to the stack.
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                    (SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_return_cooked_item"));
                // Nothing changes when the item is refused.
                return;
            }

            // 単体スタック
            if (playerGrabbedItem.GetComponent<T>() != null)
            {
                // 最大値の時はキャンセル
                if (CurrentAmount >= MaxAmount)
                {
                    // A full stack refuses the piece, and the held item stays in the player's
                    // hand.
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                        (SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full_stack"));
                    // Nothing is added or destroyed when the stack is full.
                    return;
                }

                // 持ったアイテムを破棄し追加
                int addValue = 1;
                // A single piece adds exactly one, and the held piece is destroyed only after the
                // count has gone up.
                AddAmount(addValue);
                // Removes the piece that was put in.
                playerGrabbedItem.Destroy();

                // PutIn
                if (putinSound != null)
                {
                    // The put-in sound is played only after the piece has been added.
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(putinSound);
                }
            }
            // 複数スタック
            else if (playerGrabbedItem.TryGetComponent<StackableItemBase<T>>(out var stackableItem))
            {
                // 最大値の時はキャンセル
                if (CurrentAmount >= MaxAmount)
                {
                    // Same full check as for a single piece.
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                        (SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full_stack"));
                    // Nothing changes when the stack is full.
                    return;
                }
                // Moves only what fits: amount 7 of 10 and a held stack of 5 gives min(3, 5) = 3,
                // leaving 10 here and 2 in the hand. A held stack that empties is removed by its
                // own SetAmount.
                int value = Mathf.Min(RemainingForMax, stackableItem.CurrentAmount);
                // 持ったスタックから移して追加
                AddAmount(value);

                // デフォルトの破棄なし
                stackableItem.AddAmount(-value);

                // PutIn
                if (putinSound != null)
                {
                    // The put-in sound follows the transfer.
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(putinSound);
                }
            }
        }
    }

    /// <summary>
    /// 照準を合わせた時の処理
    /// </summary>
    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        // Base behaviour runs first.
        base.OnPointed(playerGrabbedItem);
        
        // The guide object is optional.
        if (stackGuideObjTf != null)
        {
            // スタック高さを反映しガイドを表示させる
            stackGuideObjTf.localPosition = new Vector3(0, CurrentAmount * stackGuideStep.y, 0);
        }

        // The prompt needs the current count.
        itemStatus.Param1 = amount.ToString();

        // Both prompt keys are cleared first, and each branch below sets only the key that
        // applies, so an old prompt never stays on screen.
        itemStatus.InteractKey = "";
        // This key is the one shown while the player holds an item.
        itemStatus.InteractKeyIfItemGrabbed = "";

        // 手持ちなし
        if (playerGrabbedItem == null)
        {
            // "Take one" is offered only when at least one piece is left.
            if (CurrentAmount >= 1)
            {
                // Matches the empty-hand branch of Interact.
                itemStatus.InteractKey = "guide.take_one";
            }
        }
        else
        {
            // 調理済みのアイテムは返却不可
            if (playerGrabbedItem.TryGetComponent<CookableItem>(out var cookableItem) &&
                cookableItem.IsCooked)
            {
                // No put-in prompt appears for a cooked item, matching the refusal in Interact.
                itemStatus.InteractKeyIfItemGrabbed = string.Empty;
                // Stops before the stacking check.
                return;
            }

            // 単体or複数スタック
            if (playerGrabbedItem.GetComponent<T>() != null || playerGrabbedItem.GetComponent<StackableItemBase<T>>() != null)
            {
                // Shown for a single T or a stack of T even when this stack is full; Interact then
                // shows the full message.
                itemStatus.InteractKeyIfItemGrabbed = stackGuideKey;
            }
        }
    }
    /// <summary>
    /// 個数を加算
    /// </summary>
    public override void AddAmount(ObscuredInt value)
    {
        // Goes through SetAmount so that clamping and the zero and one cases also apply to
        // relative changes; amount 9, cap 10, +3 ends at 10.
        SetAmount(CurrentAmount + value);
    }

    /// <summary>
    /// 個数を直接指定
    /// </summary>
    public override void SetAmount(ObscuredInt newAmount)
    {
        // The old count is kept to tell whether the stack has just dropped to one.
        int previousAmount = amount;
        // Clamps to 0..MaxAmount, so a transfer or decrement can never overshoot.
        amount = Mathf.Clamp(newAmount, 0, MaxAmount);

        // 0で削除
        if (amount <= 0)
        {
            // When the count reaches zero, the replacement prefab takes priority over destroying
            // the stack.
            if (replaceItemPrefab != null)
            {
                // Nothing else runs after the replacement.
                ReplaceItemOnAmountZero();
                return;
            }
            // Without a replacement, an empty stack is removed through its GrabbableItem.
            grabbableItem.Destroy();
            // The models are not updated for a stack that is being removed.
            return;
        }

        // 1つになった処理
        if (replaceWhenOneLeft && amount == 1 && previousAmount > 1)
        {
            // Runs only on a drop to one, e.g. 2 → 1; a stack that goes from 0 to 1 is kept.
            ReplaceWithSingleItem();
            // The models are not updated, because the object is being replaced.
            return;
        }

        // Reached only when the stack still exists, with a count of at least one.
        UpdateStackVisuals();
    }

    /// <summary>
    /// 保存データ読み込み
    /// </summary>
    protected virtual void LoadState()
    {
        // The saved value is set directly, without SetAmount's clamping or its zero and one
        // handling.
        amount = savableObject.Amount;
        // Shows the models for the loaded count.
        UpdateStackVisuals();
    }

    /// <summary>
    /// 保存データセット
    /// </summary>
    protected virtual void SetStateToSavable()
    {
        // Stores the current count in the save data.
        savableObject.Amount = amount;
    }

    /// <summary>
    /// Model i is active exactly when i &lt; CurrentAmount, e.g. a count of 3 with 5 models shows
    /// indices 0 to 2. SetActive is called only when the state differs.
    /// </summary>
    protected virtual void UpdateStackVisuals()
    {
        // 個数分のオブジェクトだけを表示する
        for (int i = 0; i < stackModelObjects.Count; i++)
        {
            // Only models whose state differs from the target are switched.
            if (stackModelObjects[i].activeSelf != (i < CurrentAmount))
            {
                // Makes model i match the count.
                stackModelObjects[i].SetActive(i < CurrentAmount);
            }
        }
    }

    /// <summary>
    /// Lets other code play this stack's put-in sound, which is skipped when no clip is assigned.
    /// </summary>
    public virtual void PlayPutInSound()
    {
        // The sound plays only when a clip is assigned.
        if (putinSound != null)
        {
            // Uses the shared sound manager, like the other sounds in this class.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(putinSound);
        }
    }

    /// <summary>
    /// 単体Prefabに置き換える処理
    /// </summary>
    private void ReplaceWithSingleItem()
    {
        // With no single-item prefab the method returns and this object stays.
        if (spawnItemPrefab == null) return;

        // 単体アイテムを生成
        var newItem = Instantiate(spawnItemPrefab, transform.position, transform.rotation);

        // 手に持っていた場合 → 持たせる
        if (grabbableItem != null && grabbableItem.isGrabbed)
        {
            // 現在掴んでるこのアイテムを破棄（手からも）
            SingletonMonoBehaviour<ActiveGameManager>
                .Instance.playerObject.GetComponent<PlayerGrabber>().DestroyGrabbedItem();

            // The stack is first removed from the player's hand, then the new single piece is
            // force-grabbed with false so it ends up held in its place.
            var grab = newItem.GetComponent<GrabbableItem>();
            // The null-conditional call skips a prefab that has no GrabbableItem.
            grab?.ForceGrabbing(false);
            // The stack object is destroyed in both branches; only the held case hands the new
            // piece to the player.
            Destroy(gameObject);
        }
        else
        {
            // 地面に置いていた場合 → そのまま
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// amountが0になった時に専用Prefabに置き換えるメソッド
    /// </summary>
    public void ReplaceItemOnAmountZero()
    {
        // Returns with no effect when no replacement prefab is assigned.
        if (replaceItemPrefab == null) return;

        // The replacement appears at the stack's current position and rotation.
        var replacement = Instantiate(replaceItemPrefab, transform.position, transform.rotation);

        // Follows the same pattern as ReplaceWithSingleItem: a held stack is removed from the hand
        // and the replacement is put there.
        if (grabbableItem.isGrabbed)
        {
            // 現在掴んでるこのアイテムを破棄（手からも）
            SingletonMonoBehaviour<ActiveGameManager>
                .Instance.playerObject.GetComponent<PlayerGrabber>().DestroyGrabbedItem();

            // The replacement is force-grabbed only when it has a GrabbableItem.
            var replacementGrabbable = replacement.GetComponent<GrabbableItem>();
            // Force-grabbed with false, as in ReplaceWithSingleItem.
            replacementGrabbable?.ForceGrabbing(false);
            // This object is always destroyed once a replacement exists.
            Destroy(gameObject);
        }
        else
        {
            // プレイヤーが手持ちでないときはそのまま
            Destroy(gameObject);
        }
    }
}
