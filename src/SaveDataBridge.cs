/*
 * Keeps one save record in memory and moves it between six numbered slot files, written through
 * ObscuredFile with the settings built in Initialize. LoadGame and CreateNewData set the active
 * record and slot. SaveGame stamps the date and difficulty, packs the state of each savable scene
 * object into embedded JSON and writes the whole record as UTF-8 JSON. The static properties read
 * and write single fields of that record; reads fall back to fixed defaults and writes are dropped
 * while no record is active. The slot number is stored in PlayerPrefs after each successful save,
 * so Initialize can restore it without opening a file.
 */
using System;
using UnityEngine;
using System.Text; //エンコード用
using System.Collections.Generic;
using System.Linq;

using CodeStage.AntiCheat.ObscuredTypes;

using CodeStage.AntiCheat.Storage;

public static class SaveDataBridge
{
	//書き込みにかかる処理時間が地味に気になるのでprefsにも保存しておく
	const string PREF_CURRENT_SLOTNUM = "CurrentSlotNum";

	/// <summary>
	/// Set by Initialize. LoadGame, DeleteSaveData and GetAllSaveDataHeaders call Initialize
	/// themselves while this is false, but SaveGame just returns.
	/// </summary>
	public static bool isInitialized = false;
	public static bool isDataLoaded  = false;
	public static bool isFileLoading = false;
	public static bool isFileSaving  = false;

	/// <summary>
	/// Null means no game is loaded; every property below then returns its default.
	/// </summary>
	private static SaveData activeSaveData;
	/// <summary>
	/// -1 means no slot; LoadGame with -1 starts new data in slot 0.
	/// </summary>
	private static int currentSlotNum = -1;

    //プレイモード開始時にstaticなオブジェクトの初期化(InitOnLoad)
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void InitEnterPlayMode()
    {
		// Statics keep their values across play sessions when Unity skips domain reload, so every
		// field is reset here before any scene loads.
		isInitialized   = false;
		isDataLoaded    = false;
		isFileLoading   = false;
		isFileSaving    = false;
		activeSaveData  = null;
		currentSlotNum  = -1;
    }

    public static bool IsActiveSaveDataValid
    {
        get { return activeSaveData != null; }
    }

	/// <summary>
	/// Valid slots are 0 to 5; SaveGame and DeleteSaveData ignore or reject numbers outside that
	/// range.
	/// </summary>
	const int SAVE_SLOT_COUNT = 6;
	public static ObscuredFileSettings obscuredFileSettings;

	/// <summary>
	/// Builds the shared file settings and restores currentSlotNum from PlayerPrefs, which gives -1
	/// when no save has succeeded yet.
	/// </summary>
	public static void Initialize()
	{
		//プラットフォーム依存の処理
		var deviceLockSettings = new DeviceLockSettings(DeviceLockLevel.None, DeviceLockTamperingSensitivity.Paranoid);
		// The encryption password is the platform player ID.
		var encryptionSettings = new EncryptionSettings(PlatformManager.instance.playerID);
		obscuredFileSettings = new ObscuredFileSettings(encryptionSettings,
														deviceLockSettings,
														ObscuredFileLocation.PersistentData,
														true,
														true);

		//currentSlotNumは永続値
		currentSlotNum = PlayerPrefs.GetInt(PREF_CURRENT_SLOTNUM, -1);
		
		isInitialized = true;
	}

	/// <summary>
	/// Replaces the active record in memory only; nothing reaches disk until SaveGame.
	/// </summary>
	public static void CreateNewData(int slotNum)
	{
		activeSaveData = new SaveData();
		currentSlotNum  = slotNum;
		isDataLoaded   = true;
	}

	/// <summary>
	/// With currentSlotNum at -1 the range check below returns without writing.
	/// </summary>
	public static void SaveGame() => SaveGame(currentSlotNum);
	public static void SaveGame(int slotNum)
	{
		if (activeSaveData == null || !isInitialized) return;

		if(slotNum < 0) return;
		else if(slotNum >= SAVE_SLOT_COUNT) return;

		//Saving
		activeSaveData.saveDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        // Difficulty is recomputed from ResourceManager's live balance here, so values set earlier
        // through CurrentDifficulty or SetDifficulty are overwritten on save.
        activeSaveData.currentDifficulty = ResourceManager.Instance.difficultySettings
            .GetDifficultyIndex(ResourceManager.Instance.CurrentGameBalance);

        // オブジェクト状態の保存
		var states = UnityEngine.Object.FindObjectsByType<SavableObject>(FindObjectsSortMode.None)
		.Where(savable => savable.IsInSavableState())
		.Select(savable => savable.GetState())
		.ToList();

		// JsonUtility cannot serialize a bare list, so the states go in a wrapper, and the result
		// is stored as a string field inside the record.
		var wrapper = new Serialization<SerializableObjectState>(states); // ここはオリジナル型を使用
		activeSaveData.objectStateJson = JsonUtility.ToJson(wrapper, true);

        // セーブデータ全体をJSONにして保存
        string jsonData = JsonUtility.ToJson(activeSaveData, true);

		//JSONをStreamで保存
		var isSuccess = new ObscuredFile(GetSaveFileName(slotNum), obscuredFileSettings).WriteAllBytes(Encoding.UTF8.GetBytes(jsonData)).Success;
		// On a failed write PlayerPrefs keeps the previously saved slot number.
		if(!isSuccess) return;

		//prefsにcurrentSlotNumだけは読み込むので書き込む
		PlayerPrefs.SetInt(PREF_CURRENT_SLOTNUM, slotNum);
	}


    /// <summary> 指定したスロットのセーブデータを読み込む </summary>
    public static bool LoadGame() => LoadGame(currentSlotNum);
	/// <summary>
	/// Returns true when a file was read or when a negative slot started new data. Example:
	/// LoadGame(3) with no file creates fresh data for slot 3, sets isDataLoaded and returns false.
	/// A failed read returns false and leaves the previous record, slot and flags unchanged.
	/// </summary>
	public static bool LoadGame(int slotNum)
	{
		if(!isInitialized) Initialize();

		//新データ
		if(slotNum < 0){
			CreateNewData(0);
			return true;
		}

		//セーブデータのファイル名を取得する
		var obf = new ObscuredFile(GetSaveFileName(slotNum), obscuredFileSettings);
		
		//指定したファイルが見つからない場合は終了
        if (!obf.FileExists){
			Debug.Log("Save file does not exist: " + GetSaveFileName(slotNum));

			//新規作成して終了
			CreateNewData(slotNum);

			// False tells the caller the slot was new, although a fresh record is now active.
			return false;
		}

		var result = obf.ReadAllBytes();
		if(!result.Success){
			Debug.Log($"Failed to load save data: {result.Error}");
			return false;
		}
		
        activeSaveData = JsonUtility.FromJson<SaveData>(Encoding.UTF8.GetString(result.Data));

		currentSlotNum = slotNum;
	
		// The stored int is cast to GameDifficulty and pushed into ResourceManager.
		ResourceManager.Instance.SetDifficulty((GameDifficulty)activeSaveData.currentDifficulty);
		isDataLoaded   = true;

        return true;
    }

	//指定したスロットのデータを削除する
	public static bool DeleteSaveData(int slotNum)
	{
		if(!isInitialized) Initialize();

		// Out-of-range slots give false; a missing file counts as already deleted and gives true.
		if(slotNum < 0 || slotNum >= SAVE_SLOT_COUNT) return false;

		//セーブデータのファイル名を取得する
		var obf = new ObscuredFile(GetSaveFileName(slotNum), obscuredFileSettings);
		
        //指定したファイルが見つからない場合は終了
        if (!obf.FileExists){
			return true;
        }
		obf.Delete();

		//現在使用中のスロットを削除する場合のみ、current系の値を初期化する
		if(currentSlotNum == slotNum)
		{
			// Only when the active slot is deleted are the record and remembered slot cleared, so
			// a later SaveGame() has no slot to write to.
			activeSaveData = null;
			currentSlotNum = -1;
			PlayerPrefs.SetInt(PREF_CURRENT_SLOTNUM, -1);

			isDataLoaded  = false;
		}
		return true;
	}

	//全セーブデータのヘッダーを取得する これをTitleの起動時に使いまわしてできるだけロード処理を減らす
	public static List<SaveDataHeader> GetAllSaveDataHeaders()
	{
		if(!isInitialized) Initialize();

		var headers = new List<SaveDataHeader>();
		// Always yields six headers in slot order. A file that exists but cannot be read shows as
		// an empty slot, like a missing one. Each file is fully parsed, but only header fields are
		// kept.
		for(int i = 0; i < SAVE_SLOT_COUNT; i++)
		{
			var obf = new ObscuredFile(GetSaveFileName(i), obscuredFileSettings);
			if(obf.FileExists)
			{
				//セーブデータが存在するのでヘッダーのみ作成する
				var result = obf.ReadAllBytes();
				if(result.Success)
				{
					var fullData = JsonUtility.FromJson<SaveData>(Encoding.UTF8.GetString(result.Data));
					headers.Add(new SaveDataHeader(i, fullData));
				}else{
					headers.Add(new SaveDataHeader(i));
				}
			}else{
				//未セーブ扱い
				headers.Add(new SaveDataHeader(i));
			}
		}
		return headers;
	}

	//セーブデータのファイル名を取得する
	//Application.persistentDataPath/ProductName_SlotNum_Save.bin
	static string GetSaveFileName(int slotNum) => Application.productName + $"_{slotNum}_Save.bin";

	//セーブデータのアクセス用プロパティ
	public static List<ActiveLoan> ActiveLoans
	{
		// Null while no record is active.
		get => activeSaveData?.activeLoans;
	}
	
	public static ObscuredInt TotalPlayTime
	{
		set { if(activeSaveData != null) activeSaveData.totalPlayTime = value; }
		// Defaults without a record: play time 0, difficulty 1, rating 2, playlist "None", volume
		// 1.
		get => activeSaveData?.totalPlayTime ?? 0;
	}
	public static ObscuredInt CurrentDifficulty
	{
		set { if(activeSaveData != null) activeSaveData.currentDifficulty = (int)value; }
		get => activeSaveData?.currentDifficulty ?? 1;
	}
	public static ObscuredInt CurrentDays
	{
		set { if(activeSaveData != null) activeSaveData.currentDays = value; }
		get => activeSaveData?.currentDays ?? 0;
	}
	public static ObscuredInt CurrentCash
	{
		set { if(activeSaveData != null) activeSaveData.currentCash = value; }
		get => activeSaveData?.currentCash ?? 0;
	}
	public static ObscuredInt CurrentExp
	{
		set { if(activeSaveData != null) activeSaveData.currentExp = value; }
		get => activeSaveData?.currentExp ?? 0;
	}

	public static ObscuredFloat CurrentRating
	{
		set { if(activeSaveData != null) activeSaveData.currentRating = value; }
		get => activeSaveData?.currentRating ?? 2f;
	}
	
	public static string ObjectStateJson
	{
		get => activeSaveData?.objectStateJson ?? "";
	}

	public static Dictionary<string, ObscuredInt> PurchasedItemCounts
	{
		set { if(activeSaveData != null) activeSaveData.purchasedItemCounts = value; }
		// Without a record a new empty dictionary is returned on each call and not stored.
		get => activeSaveData?.purchasedItemCounts ?? new Dictionary<string, ObscuredInt>();
	}

	
	public static string CurrentBgmPlaylistName
	{
		set { if(activeSaveData != null) activeSaveData.currentBgmPlaylistName = value; }
		get => activeSaveData?.currentBgmPlaylistName ?? "None";
	}

	
	public static float CurrentBgmVolume
	{
		// Clamped to 0..1, so 1.4 is stored as 1.
		set { if(activeSaveData != null) activeSaveData.currentBgmVolume = Mathf.Clamp(value, 0f, 1f); }
		get => activeSaveData?.currentBgmVolume ?? 1f;
	}

		

	public static void SetDifficulty(GameDifficulty difficulty)
	{
		if(activeSaveData == null) return;
		activeSaveData.currentDifficulty = (int)difficulty;
	}

	
	/// <summary>
	/// One unit per call, capped at 1999999999.
	/// </summary>
	public static void AddTime() => TotalPlayTime = Mathf.Clamp((int)TotalPlayTime + 1, 0, 1999999999);

	/// <summary>
	/// Clamped at both ends: exp 10 plus -30 stores 0, not -20.
	/// </summary>
	public static void AddExp(ObscuredInt value) => CurrentExp = Mathf.Clamp((int)CurrentExp + (int)value, 0, GameDefines.MaxExp);
	public static void AddCash(ObscuredInt value) => CurrentCash = Mathf.Clamp((int)CurrentCash + (int)value, 0, 999999999);

	//レーティングは0f～5fの範囲で変動する
	public static void AddRating(ObscuredFloat value)
	{
		// Example: 4.8 plus 0.5 clamps to 5.
		CurrentRating = Mathf.Clamp((float)CurrentRating + (float)value, 0f, 5f);

        // Achievements are checked only on gains and against the clamped rating; reaching 5 also
        // passes the 4 check, so both unlock.
        if ((float)value > 0f)
        {
            if ((float)CurrentRating >= 4f)
            {
                SteamPlatform.Instance.UnlockAchievement("fourstar_shop");
            }

            if ((float)CurrentRating >= 5f)
            {
                SteamPlatform.Instance.UnlockAchievement("fivestar_shop");
			}
		}
	}

	public static void AddDays(ObscuredInt value) => CurrentDays = Mathf.Clamp((int)CurrentDays + (int)value, 0, 999999999);

	
	///////////////////////////////////////////////////////////////////
	// アイテム購入カウンタ
	// 
	// アイテムデータのitemNameKeyをキーにしたDictionaryで管理
	// セーブデータ上は辞書になる

	public static ObscuredInt GetPurchasedItemCount(StoreItemData itemData)
    {
        // Keyed by itemNameKey; unknown items count as 0.
        if (PurchasedItemCounts != null && PurchasedItemCounts.TryGetValue(itemData.itemNameKey, out ObscuredInt count))
        {
            return count;
        }
        return 0; // 未購入は 0 扱い
    }

    /// <summary>
    /// Works on the dictionary the getter returns; with no active record that is a fresh one, so
    /// the count is not kept.
    /// </summary>
    public static void AddPurchasedItemCount(StoreItemData itemData, ObscuredInt amount)
    {
		//普段使うことはないはずだが念のためnullチェック
        if (PurchasedItemCounts == null)
        {
            PurchasedItemCounts = new Dictionary<string, ObscuredInt>();
		}

        // 既存のアイテムなら加算、新規なら追加
        if (PurchasedItemCounts.ContainsKey(itemData.itemNameKey))
        {
            PurchasedItemCounts[itemData.itemNameKey] += amount;
        }
        else
        {
            PurchasedItemCounts[itemData.itemNameKey] = amount;
        }
    }

	//////////////////////////////////////////////////////

	public static ObscuredBool IsLoanActive(LoanPlan plan) => ActiveLoans.Any(activeLoan => activeLoan.loanPlanId == plan.planId);
	/// <summary>
	/// Matches by plan id and returns null when no active loan uses the plan.
	/// </summary>
	public static ActiveLoan GetActiveLoan(LoanPlan plan) => ActiveLoans.FirstOrDefault(activeLoan => activeLoan.loanPlanId == plan.planId);



	//ゲーム状態に紐づくプロパティ
	public static ObscuredInt ShopLv
	{
		// Returns the first index whose threshold is above current exp. With thresholds
		// {0,100,300}, exp 150 gives 2, and any exp at or above 300 also gives the last index, 2.
		get
		{
			//経験値をチェックして該当するLVを返す
            for (int i = 0; i < GameDefines.SHOP_LV_EXP.Length; i++)
			{
                if (CurrentExp < GameDefines.SHOP_LV_EXP[i])
                {
                    return i;
				}
			}
            return GameDefines.SHOP_LV_EXP.Length - 1;
		}
	}
	public static float ShopExpRate
	{
		get
		{
			//最大値に到達している場合は1.0を返す
            if (ShopLv >= GameDefines.SHOP_LV_EXP.Length - 1) return 1;
			
			// Progress between the previous and current thresholds: with {0,100,300} and exp 150
			// at level 2, (150-100)/(300-100) = 0.25.
			return (float)(CurrentExp - GameDefines.SHOP_LV_EXP[ShopLv - 1]) / (GameDefines.SHOP_LV_EXP[ShopLv] - GameDefines.SHOP_LV_EXP[ShopLv - 1]);
		}
	}


    [Serializable]
    //Utilityクラスや特殊設定なし
    public class Serialization<T>
    {
        /// <summary>
        /// The field name becomes the JSON key of the list.
        /// </summary>
        [SerializeField] private List<T> items;

        public List<T> ToList()
        {
            return items;
        }
        public Serialization(List<T> items)
        {
            this.items = items;
        }
    }


    /// <summary>
    /// Keys and values are kept as two parallel lists. ToDictionary pairs them by index, and a
    /// later duplicate key overwrites an earlier one.
    /// </summary>
    [Serializable]
    private class SerializableDictionary<TKey, TValue>
    {
        [SerializeField] private List<TKey> keys = new List<TKey>();
        [SerializeField] private List<TValue> values = new List<TValue>();

        public SerializableDictionary(Dictionary<TKey, TValue> dict)
        {
            keys = new List<TKey>(dict.Keys);
            values = new List<TValue>(dict.Values);
        }

        public Dictionary<TKey, TValue> ToDictionary()
        {
            Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
            for (int i = 0; i < keys.Count; i++)
            {
                dict[keys[i]] = values[i];
            }
            return dict;
        }
    }
}
