//セーブスロット情報にロードしてくるヘッダー情報
public class SaveDataHeader
{
    public int slotNum;         //セーブスロットへの対応番号
    public bool fileExists;     //セーブデータが存在するか
    public string saveDate;     //セーブデータの保存日時
    public int totalPlayTime;   //プレイ時間の合計
    public int currentDifficulty;   //難易度
    public int currentDays;     //日数

    public SaveDataHeader(int slot)
    {
        slotNum = slot;
        fileExists = false;
        // Placeholder date shown for empty slots; difficulty 1 matches the CurrentDifficulty
        // default.
        saveDate = "----/--/-- --:--:--";
        totalPlayTime = 0;
        currentDifficulty = 1;
        currentDays = 0;
    }
    public SaveDataHeader(int slot, SaveData fullData)
    {
        slotNum = slot;
        fileExists = true;
        saveDate = fullData.saveDate;
        // Obscured fields are cast to plain ints so the header holds plain values.
        totalPlayTime = (int)fullData.totalPlayTime;
        currentDifficulty = fullData.currentDifficulty;
        currentDays = (int)fullData.currentDays;
    }
}
