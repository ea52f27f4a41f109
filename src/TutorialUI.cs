/*
 * Mirrors TutorialManager's progress on screen. When a group starts, the old rows are removed and
 * one row per task is cloned from a hidden template. A row turns grey when its task completes, and
 * all rows are dropped when the group ends or the tutorial finishes. Rows are tracked in a
 * dictionary keyed by task, so a completion for a task outside the current group changes nothing.
 * The skip gauge shows the progress the manager reports and goes back to empty when the skip is
 * cancelled or the tutorial finishes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial panel: the current group's name, its tasks (done or not), its tips and the skip
/// gauge, following TutorialManager's events.
/// </summary>
public class TutorialUI : SingletonMonoBehaviour<TutorialUI>
{
    [Header("References")]
    [SerializeField] private GameObject panel;
    [SerializeField] private RectTransform panelRect;
    [SerializeField] private TextMeshProUGUI groupNameText;
    [SerializeField] private GameObject tipsRoot;
    [SerializeField] private TextMeshProUGUI tipsText;
    [SerializeField] private Image skipGauge;

    [Header("Task List")]
    [SerializeField] private GameObject originTaskObj; // inactive template of one task row
    [SerializeField] private Transform taskParentTf;
    [SerializeField] private Color taskTextColor = Color.white;
    [SerializeField] private Color doneTaskTextColor = Color.gray;

    private TutorialManager manager;
    private readonly Dictionary<TutorialTask, TextMeshProUGUI> taskTexts = new Dictionary<TutorialTask, TextMeshProUGUI>();

    protected override void Awake()
    {
        base.Awake();

        // The template and the panel are hidden before any event can arrive, so the panel only
        // appears after a group has started.
        originTaskObj.SetActive(false);
        panel.SetActive(false);
        skipGauge.fillAmount = 0f;

        // Subscribed in Awake, which also runs when TutorialManager first activates this object
        // right before it starts a group.
        manager = TutorialManager.Instance;
        // TutorialManager.Instance must exist at this point; with none, this subscription throws a
        // NullReferenceException.
        manager.OnGroupStarted += HandleGroupStarted;
        manager.OnTaskCompleted += HandleTaskCompleted;
        manager.OnGroupCompleted += HandleGroupCompleted;
        manager.OnTutorialFinished += HandleTutorialFinished;
        manager.OnSkipProgressUpdated += HandleSkipProgressUpdated;
        manager.OnSkipCancelled += HandleSkipCancelled;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // manager is null only if Awake never set it, or if Unity already reports it destroyed; in
        // either case there is nothing to unsubscribe from.
        if (manager == null) return;
        manager.OnGroupStarted -= HandleGroupStarted;
        manager.OnTaskCompleted -= HandleTaskCompleted;
        manager.OnGroupCompleted -= HandleGroupCompleted;
        manager.OnTutorialFinished -= HandleTutorialFinished;
        manager.OnSkipProgressUpdated -= HandleSkipProgressUpdated;
        manager.OnSkipCancelled -= HandleSkipCancelled;
    }

    private void HandleGroupStarted(TutorialTaskGroup group)
    {
        // Rows from the previous group are removed first, so they never pile up when a group
        // starts without a completed event in between.
        ClearTasks();

        groupNameText.SetTextAndFont(group.GroupName);
        foreach (var task in group.tasks)
        {
            // The clone copies the template's inactive state, so each row stays hidden until its
            // text and colour are set.
            GameObject taskObj = Instantiate(originTaskObj, taskParentTf);
            var text = taskObj.GetComponent<TextMeshProUGUI>();
            text.SetLocalizedText(task.displayTextKey);
            text.color = taskTextColor;
            taskObj.SetActive(true);
            // Keyed by the task object, so a task listed twice in one group is tracked through its
            // last row only.
            taskTexts[task] = text;
        }

        string tips = group.TipsText;
        // The tips area is hidden when the tips text is null or empty. The text is still set, so
        // the previous group's tips do not remain.
        tipsRoot.SetActive(!string.IsNullOrEmpty(tips));
        tipsText.SetTextAndFont(tips);

        // Only the height follows the group, and the width keeps its value. sizeDelta is a struct,
        // so it is copied, changed and written back.
        Vector2 size = panelRect.sizeDelta;
        size.y = group.RectHeight;
        panelRect.sizeDelta = size;
        panel.SetActive(true);
    }

    private void HandleTaskCompleted(TutorialTask task)
    {
        if (taskTexts.TryGetValue(task, out var text))
        {
            text.color = doneTaskTextColor;
        }
    }

    /// <summary>
    /// The panel and the gauge stay as they are; the next group start fills in new rows.
    /// </summary>
    private void HandleGroupCompleted()
    {
        ClearTasks();
    }

    private void HandleTutorialFinished()
    {
        ClearTasks();
        skipGauge.fillAmount = 0f;
        panel.SetActive(false);
    }

    private void HandleSkipProgressUpdated(float progress)
    {
        skipGauge.fillAmount = progress;
    }

    private void HandleSkipCancelled()
    {
        skipGauge.fillAmount = 0f;
    }

    /// <summary>
    /// Each row's whole GameObject is destroyed. Destroy takes effect at the end of the frame, but
    /// the map is emptied now, so new rows can be added in the same frame.
    /// </summary>
    private void ClearTasks()
    {
        foreach (var text in taskTexts.Values)
        {
            Destroy(text.gameObject);
        }
        taskTexts.Clear();
    }
}
