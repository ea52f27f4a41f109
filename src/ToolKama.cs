/*
 * Models a rice pot holding raw rice, water and, after cooking, cooked rice. AddRawRice and
 * AddWater clamp their amounts to fixed caps, CookComplete turns raw rice into twice as much
 * cooked rice, and UseCookedRice takes it out until ResetState empties the pot. Each frame Update
 * eases the rice and water surfaces toward heights and widths derived from those amounts, then
 * rewrites the status text. Start always resets the pot, so it begins empty.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// かまどクラス
/// </summary>
public class ToolKama : ToolItemBase
{
    /// <summary>
    /// 各種状態
    /// </summary>
    [Header("Status")]
    public ObscuredBool isCooked;
    /// <summary>
    /// Used only after CookComplete, capped in fill terms by MAX_COOKED_RICE_AMOUNT.
    /// </summary>
    public ObscuredInt cookedRiceAmount;
    /// <summary>
    /// Clamped to 0..MAX_RAW_RICE_AMOUNT by AddRawRice.
    /// </summary>
    public ObscuredInt rawRiceAmount;
    /// <summary>
    /// Clamped to 0..MAX_WATER_AMOUNT by AddWater.
    /// </summary>
    public ObscuredFloat waterAmount;

    /// <summary>
    /// 各種設定
    /// </summary>
    [Header("Settings")]
    [SerializeField] private GameObject riceObj;
    /// <summary>
    /// Shown by AddWater and hidden by CookComplete and ResetState.
    /// </summary>
    [SerializeField] private GameObject waterObj;
    /// <summary>
    /// Played on cooking and stopped on reset.
    /// </summary>
    [SerializeField] private ParticleSystem steamEffect;
    /// <summary>
    /// Target rice height at full cooked fill; riceMaxPos plays that role for raw rice.
    /// </summary>
    [SerializeField] private Vector3 cookedRiceMaxPos;
    /// <summary>
    /// Top of the raw rice surface at full fill.
    /// </summary>
    [SerializeField] private Vector3 riceMaxPos;
    /// <summary>
    /// Bottom position for the rice surface, also used on reset.
    /// </summary>
    [SerializeField] private Vector3 riceMinPos;
    /// <summary>
    /// Added to the rice surface's current position to get the water's top height.
    /// </summary>
    [SerializeField] private Vector3 waterMaxPosOffset;
    /// <summary>
    /// Bottom position for the water surface, also used on reset.
    /// </summary>
    [SerializeField] private Vector3 waterMinPos;
    /// <summary>
    /// Maps a normalized surface height to the width blend used for both surfaces.
    /// </summary>
    [SerializeField] private AnimationCurve scaleCurve;

    /// <summary>
    /// 各種SE
    /// </summary>
    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    /// <summary>
    /// Played when adding to a pot holding 400 or less.
    /// </summary>
    [SerializeField] private AudioClip fromEmptyAddRiceSound;
    /// <summary>
    /// Played when adding to a pot holding more than 400.
    /// </summary>
    [SerializeField] private AudioClip addRiceSound;

    /// <summary>
    /// コンポーネント
    /// </summary>
    private ItemStatus itemStatus;

    /// <summary>
    /// 定数
    /// </summary>
    private const int MAX_COOKED_RICE_AMOUNT = 6000;
    /// <summary>
    /// Cooked cap is twice the raw cap, matching CookComplete's doubling: 3000 raw becomes 6000
    /// cooked, both a fill rate of 1.
    /// </summary>
    private const int MAX_RAW_RICE_AMOUNT = 3000;
    /// <summary>
    /// Water is measured on a 0..1 scale.
    /// </summary>
    private const float MAX_WATER_AMOUNT = 1.0f;

    /// <summary>
    /// Surfaces are drawn at 0.83 width at the bottom and full width at the top; the two POS
    /// constants are the local y range mapped onto that.
    /// </summary>
    private const float RICE_MIN_SCALE = 0.83f;
    private const float RICE_MIN_SCALE_POS = 0.002f;
    private const float RICE_MAX_SCALE_POS = 0.048f;

    /// <summary>
    /// Same width range for water, over its own height range.
    /// </summary>
    private const float WATER_MIN_SCALE = 0.83f;
    private const float WATER_MIN_SCALE_POS = 0.007f;
    private const float WATER_MAX_SCALE_POS = 0.049f;

    /// <summary>
    /// 米のFillRate 0-1で返す
    /// </summary>
    public float RiceFillRate
    {
        get
        {
            // Uses cooked or raw rice depending on isCooked; raw 1500 gives 0.5.
            if (isCooked)
            {
                // Cooked rice measured against the cooked cap.
                return Mathf.Clamp01((int)cookedRiceAmount / (float)MAX_COOKED_RICE_AMOUNT);
            }
            else
            {
                // Raw rice measured against the raw cap.
                return Mathf.Clamp01((int)rawRiceAmount / (float)MAX_RAW_RICE_AMOUNT);
            }
        }
    }

    /// <summary>
    /// 水のFillRate 0-1で返す
    /// </summary>
    public float WaterFillRate => waterAmount / MAX_WATER_AMOUNT;

    /// <summary>
    /// 米が一定以上かどうか返す
    /// </summary>
    public bool IsRawRiceMax => (int)rawRiceAmount >= MAX_RAW_RICE_AMOUNT;

    /// <summary>
    /// 水が一定以上かどうか返す
    /// </summary>
    public bool IsFillWater => (float)waterAmount >= MAX_WATER_AMOUNT;

    /// <summary>
    /// 水が一定以下かどうか返す
    /// </summary>
    public bool IsWaterEmpty => (float)waterAmount <= 0;

    /// <summary>
    /// コンテナが全部空かどうか返す
    /// </summary>
    public bool IsAllEmpty => (int)rawRiceAmount <= 0 && (int)cookedRiceAmount <= 0 && (float)waterAmount <= 0;

    /// <summary>
    /// Follows the rice surface's current position, so the water line rises with the rice.
    /// </summary>
    private Vector3 WaterMaxPos => riceObj.transform.localPosition + waterMaxPosOffset;

    /// <summary>
    /// e.g. raw 2200 leaves 800.
    /// </summary>
    public ObscuredInt RemainingAmountToMax => MAX_RAW_RICE_AMOUNT - (int)rawRiceAmount;

    /// <summary>
    /// ItemStatus is fetched before ResetState and before Update uses it.
    /// </summary>
    private void Start()
    {
        itemStatus = GetComponent<ItemStatus>();
        // The pot is emptied on start; this class has no save hook.
        ResetState();
    }

    /// <summary>
    /// Surfaces move only while active.
    /// </summary>
    private void Update()
    {
        // Moves the rice surface only while rice is shown.
        if (riceObj.activeSelf)
        {
            // Target height comes from the fill rate, with the top depending on whether the rice
            // is cooked.
            var pos = Vector3.Lerp(riceMinPos, isCooked ? cookedRiceMaxPos : riceMaxPos, RiceFillRate);
            // Moves a fraction deltaTime × 10 of the remaining gap each frame, so the surface
            // eases in rather than jumping.
            riceObj.transform.localPosition = Vector3.Lerp
                (riceObj.transform.localPosition, pos, Time.deltaTime * 10);

            // Width follows the current eased y, not the target: y 0.025 maps to (0.025 − 0.002) /
            // 0.046 = 0.5, then through scaleCurve into 0.83..1.
            var riceScale = Mathf.Lerp(RICE_MIN_SCALE, 1, scaleCurve.Evaluate(
                Mathf.Clamp01(Mathf.InverseLerp(RICE_MIN_SCALE_POS, RICE_MAX_SCALE_POS, riceObj.transform.localPosition.y))));
            // Only x and z are scaled; y stays 1.
            riceObj.transform.localScale = new Vector3(riceScale, 1, riceScale);
        }

        // Moves the water surface only while water is shown.
        if (waterObj.activeSelf)
        {
            // Target water height from the fill fraction.
            var pos = Vector3.Lerp(waterMinPos, WaterMaxPos, waterAmount / MAX_WATER_AMOUNT);
            // Eased the same way as the rice surface.
            waterObj.transform.localPosition = Vector3.Lerp
                (waterObj.transform.localPosition, pos, Time.deltaTime * 10);

            // Width from the current water height, mapped the same way as for rice.
            var waterScale = Mathf.Lerp(WATER_MIN_SCALE, 1, scaleCurve.Evaluate(
                Mathf.Clamp01(Mathf.InverseLerp(WATER_MIN_SCALE_POS, WATER_MAX_SCALE_POS, waterObj.transform.localPosition.y))));
            // Only x and z are scaled; y stays 1.
            waterObj.transform.localScale = new Vector3(waterScale, 1, waterScale);
        }

        // Status text is rebuilt every frame.
        SetItemStatus();
    }

    /// <summary>
    /// アイテムステータスにパラメータを設定
    /// </summary>
    private void SetItemStatus()
    {
        // With everything empty, both lines are blank.
        if ((int)rawRiceAmount <= 0 && (int)cookedRiceAmount <= 0 && (float)waterAmount <= 0)
        {
            // Clears the first line.
            itemStatus.Param1 = string.Empty;
            // Clears the second line.
            itemStatus.Param2 = string.Empty;
            // Nothing else to show.
            return;
        }

        // When cooked, only the cooked amount is written; Param2 was cleared by CookComplete.
        if (isCooked)
        {
            // 調理済みの場合は調理済みのパラメータを表示
            itemStatus.Param1 = string.Format(
                SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("tool.kama.cooked_rice"),
                cookedRiceAmount.ToString());
            // Skips the raw rice and water lines.
            return;
        }

        // Raw rice amount inserted into a localized format string.
        itemStatus.Param1 = string.Format(
            SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("tool.kama.uncooked_rice"),
            rawRiceAmount.ToString());
        // P0 shows the water fill as a whole percentage, e.g. 0.5 gives 50 percent.
        itemStatus.Param2 = string.Format(
            SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("tool.kama.water_amount"),
            WaterFillRate.ToString("P0"));
    }

    /// <summary>
    /// 調理完了
    /// </summary>
    public void CookComplete()
    {
        // Cooked amount is double the raw amount, e.g. 1200 raw gives 2400 cooked; raw rice and
        // water are then zeroed.
        cookedRiceAmount = (int)rawRiceAmount * 2;
        rawRiceAmount = 0;
        waterAmount = 0;

        // The water line disappears once cooked.
        itemStatus.Param2 = string.Empty;

        // Steam plays until ResetState.
        steamEffect.Play();
        // The water surface is hidden; the rice surface stays and moves to its cooked height.
        waterObj.SetActive(false);
        // Set last; from here on RiceFillRate and the status use the cooked values.
        isCooked = true;
    }

    /// <summary>
    /// 生米を入れる
    /// </summary>
    /// <param name="amount"></param>
    public void AddRawRice(ObscuredInt amount)
    {
        // Sound and event fire only for a positive amount; the sound depends on the amount before
        // adding (400 or less picks the first-fill clip).
        if (amount > 0)
        {
            if ((int)rawRiceAmount <= 400)
            {
                // Sound for a nearly empty pot.
                audioSource.PlayOneShot(fromEmptyAddRiceSound);
            }
            else
            {
                // Sound for a pot that already holds more than 400.
                audioSource.PlayOneShot(addRiceSound);
            }
            // Raises the add_rice_to_pot event.
            GameEventCenter.TriggerInteracted("add_rice_to_pot");
        }

        // Clamped to the cap, e.g. 2800 + 500 gives 3000.
        rawRiceAmount = Mathf.Clamp(rawRiceAmount + amount, 0, MAX_RAW_RICE_AMOUNT);

        // The rice surface is toggled only when its visibility changes.
        if (riceObj.activeSelf != ((int)rawRiceAmount > 0))
        {
            // Shown only while raw rice is above zero.
            riceObj.SetActive((int)rawRiceAmount > 0);

            // A hidden surface is moved back to the bottom so it rises from there when shown
            // again.
            if (!riceObj.activeSelf)
            {
                // Back to the bottom position.
                riceObj.transform.localPosition = riceMinPos;
                // Back to the narrowest width.
                riceObj.transform.localScale = new Vector3(RICE_MIN_SCALE, 1, RICE_MIN_SCALE);
            }
        }
    }

    /// <summary>
    /// 水を入れる
    /// </summary>
    /// <param name="amount"></param>
    public void AddWater(ObscuredFloat amount)
    {
        // Clamped to 0..1.
        waterAmount = Mathf.Clamp(waterAmount + amount, 0, MAX_WATER_AMOUNT);

        // The water surface is shown on every call, whatever the amount.
        if (!waterObj.activeSelf)
        {
            // Activates the water surface.
            waterObj.SetActive(true);
        }

        // Fires on every call made while the pot is full, not only on the first one.
        if (waterAmount >= MAX_WATER_AMOUNT)
        {
            // Raises the add_water_to_pot event.
            GameEventCenter.TriggerInteracted("add_water_to_pot");
        }
    }

    /// <summary>
    /// 調理済の米を出す（お茶碗にうつす）
    /// </summary>
    /// <param name="amount"></param>
    public void UseCookedRice(ObscuredInt amount)
    {
        // Subtracted without clamping; reaching 0 or below resets the whole pot.
        cookedRiceAmount -= amount;

        // 調理済みの米がなくなった場合は状態リセット
        if ((int)cookedRiceAmount <= 0)
        {
            // Clears the pot.
            ResetState();
        }
    }

    /// <summary>
    /// 各種状態初期化
    /// </summary>
    public void ResetState()
    {
        // Zeroes every amount, hides both surfaces at their bottom position and width, and stops
        // the steam.
        isCooked = false;
        rawRiceAmount = 0;
        waterAmount = 0;
        cookedRiceAmount = 0;

        // Both surfaces are hidden.
        riceObj.SetActive(false);
        waterObj.SetActive(false);

        // Positions go back to the bottom.
        riceObj.transform.localPosition = riceMinPos;
        waterObj.transform.localPosition = waterMinPos;

        // Widths go back to the minimum.
        riceObj.transform.localScale = new Vector3(RICE_MIN_SCALE, 1, RICE_MIN_SCALE);
        waterObj.transform.localScale = new Vector3(WATER_MIN_SCALE, 1, WATER_MIN_SCALE);

        // Steam stops only if it is playing.
        if (steamEffect.isPlaying)
        {
            // Stops the steam effect.
            steamEffect.Stop();
        }
    }
}
