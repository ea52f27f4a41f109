/*
 * Holds shared game-wide assets as a singleton: localisation data, difficulty and store data,
 * prefabs, per-language fonts and materials, sounds and icons. The active balance data stays null
 * until SetDifficulty picks one from the difficulty settings, and other code reads it through
 * CurrentGameBalance.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// ゲーム中使う共通リソース
public class ResourceManager : SingletonMonoBehaviour<ResourceManager>
{
    // 言語ごとのローカライズデータ
    [Header("Data Container")]
    public LocalizeData localizeData;

    public DifficultySettings difficultySettings;
    public List<StoreItemData> allStoreItems;
    public GameBalanceData CurrentGameBalance { get; private set; }

    [Header("Prefabs")]
    public GameObject deliveryBoxPf;
    public GameObject baseOnigiriPf;
    public GameObject packageStackPf;
    public GameObject sidemenuPackStackPf;
    public GameObject paperBagStackPf;
    public GameObject noriStackPf;
    public GameObject metalTrayStackPf;
    public GameObject friedFoodTrayStackPf;

    [Header("Fonts")]
    public TMP_FontAsset defaultFont;
    public TMP_FontAsset zhCnFont;
    public TMP_FontAsset zhTwFont;
    public TMP_FontAsset krFont;

    public List<Material> defaultFontMaterials;
    public List<Material> zhCnFontMaterials;
    public List<Material> zhTwFontMaterials;
    public List<Material> krFontMaterials;

    [Header("Sound")]
    public AudioClip[] noriSound;
    public AudioClip noticeSound;
    
    [Header("Common Sprite")]
    public Sprite baseOnigiriIcon;
    // ノリのアイコン画像
    public Sprite noriIcon;

    protected override void Awake()
    {
        base.Awake();
        // Localisation is initialised in Awake so it is ready for Start methods that look up text.
        localizeData.Init();
    }

    public AudioClip GetNoriSound()
    {
        // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
        // picked; the array needs at least one clip.
        return noriSound[Random.Range(0, noriSound.Length)];
    }

    public void SetDifficulty(GameDifficulty difficulty)
    {
        CurrentGameBalance = difficultySettings.GetBalanceData(difficulty);
    }

    public int GetCurrentDifficultyIndex()
    {
        // A result of -1 means no difficulty has been chosen yet.
        if (CurrentGameBalance == null) return -1;
        return difficultySettings.GetDifficultyIndex(CurrentGameBalance);
    }
}
