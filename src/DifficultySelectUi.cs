/*
 * Runs the difficulty picker panel. Open takes one of two branches. With no current balance or a
 * valid TitleMenu, it shows no current label and presses the default button, which sets the
 * difficulty and fills the description. Otherwise it shows the current difficulty and records its
 * index so that a cancel can restore it. Close hides the panel, restores the recorded difficulty
 * on cancel and raises OnClose with the cancel flag. A GameEventCenter cancel closes the panel as
 * cancelled; that subscription is made in Awake and removed in OnDestroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DifficultySelectUi : SingletonMonoBehaviour<DifficultySelectUi>
{
    [Header("Status")]
    public bool isShow;
    public bool isCanceled;

    [Header("References")]
    [SerializeField]
    private GameObject canvasRoot;
    [SerializeField]
    private TextMeshProUGUI initCashText;
    [SerializeField]
    private TextMeshProUGUI difficultyDescText;
    [SerializeField]
    private TextMeshProUGUI currentDifficultyText;
    [SerializeField]
    private GameObject difficultyDescRoot;

    /// <summary>
    /// −1 means there is nothing to restore. Close restores a difficulty only for values of 0 or
    /// more, so cancelling after Open's first branch keeps whatever was picked.
    /// </summary>
    private int difficultyOnOpen = -1;

    [SerializeField]
    private DifficultySelectButton defaultDifficultyButton;

    protected override void Awake()
    {
        base.Awake();
        // Paired with the unsubscribe in OnDestroy.
        GameEventCenter.OnCancel += OnTriggerCancel;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEventCenter.OnCancel -= OnTriggerCancel;
    }

    /// <summary>
    /// 閉じる際のイベント。trueないし、Reject(拒否、キャンセル)によってクローズされた場合isCanceledはtrueになる。
    /// </summary>
    public event System.Action<bool> OnClose;

    public void Open()
    {
        // 既に展開されていたら何もしない
        if (isShow) { return; }

        isShow = true;
        isCanceled = false;

        canvasRoot.SetActive(true); // true->stopで開始時の処理が再呼出しになるので、canvasRootを分離して表示・非表示を行っている

        // Clears any selection left over from the screen behind the panel.
        EventSystem.current.SetSelectedGameObject(null);

        if (SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance == null || TitleMenu.IsValid())
        {
            // 難易度が未選択なら現在難易度表示はない
            currentDifficultyText.text = string.Empty;
            // This label is turned on here, but SetDifficultyDesc, reached through OnPressed,
            // fills it when TitleMenu is valid and hides it again otherwise.
            initCashText.gameObject.SetActive(true);

            difficultyOnOpen = -1;

            // The description is hidden here. OnPressed on the next line reaches
            // SetDifficultyDesc, which shows it again with the default difficulty's text.
            ClearDifficultyDesc();

            defaultDifficultyButton.OnPressed();
        }
        else
        {
            string difficultyString = string.Format(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("difficulty.current"), SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance.DifficultyName);
            currentDifficultyText.SetTextAndFont(difficultyString);

            initCashText.gameObject.SetActive(false);

            // The index is stored as an int and cast back to GameDifficulty in Close.
            difficultyOnOpen = SingletonMonoBehaviour<ResourceManager>.Instance.GetCurrentDifficultyIndex();

            SetDifficultyDesc(SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance);
        }
    }

    public void UpdateCurrentDifficultyText()
    {
        if (SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance == null) return;

        string difficultyString = string.Format(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("difficulty.current"), SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance.DifficultyName);
        currentDifficultyText.SetTextAndFont(difficultyString);
    }

    public void Close(bool cancel)
    {
        // 展開されていなかったら何もしない
        if (!isShow) { return; }

        isShow = false;
        isCanceled = cancel;

        EventSystem.current.SetSelectedGameObject(null);

        canvasRoot.SetActive(false);

        // Cancelling undoes any difficulty picked while the panel was open, but only when Open
        // recorded an index.
        if (cancel && difficultyOnOpen >= 0)
        {
            SingletonMonoBehaviour<ResourceManager>.Instance.SetDifficulty((GameDifficulty)difficultyOnOpen);
        }

        // 呼び出し側の処理を実行する
        OnClose?.Invoke(cancel);
    }

    private void ClearDifficultyDesc()
    {
        difficultyDescRoot.SetActive(false);
    }

    /// <summary>
    /// ボタンの挙動として呼ばれる
    /// </summary>
    /// <param name="gameBalance"></param>
    public void SetDifficultyDesc(GameBalanceData gameBalance)
    {
        difficultyDescText.SetTextAndFont(gameBalance.DifficultyDescription);

        if (TitleMenu.IsValid())
        {
            // "N0" gives group separators and no decimals, so 50000 becomes "50,000".
            initCashText.SetTextAndFont(string.Format(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("difficulty.desc.init_cash"), gameBalance.initialCash.ToString("N0")));
        }
        else
        {
            initCashText.gameObject.SetActive(false);
        }

        if (!difficultyDescRoot.activeSelf)
        {
            difficultyDescRoot.SetActive(true);
        }
    }

    private void OnTriggerCancel()
    {
        // A cancel event while the panel is hidden is ignored.
        if (isShow)
        {
            Close(true);
        }
    }
}
