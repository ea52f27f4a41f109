using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 튜토리얼의 전체 흐름을 제어합니다.
/// </summary>
public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
    [Header("Tutorial Data")]
    [SerializeField] private TutorialSequence initialTutorialSequence;
    [SerializeField] private TutorialSequence endOfDayTutorialSequence;

    // 현재 진행중인 시퀀스
    private TutorialSequence currentTutorialSequence;
    // 현재 진행중인 그룹
    private TutorialTaskGroup currentGroup;
    // 현재 진행중인 그룹의 완료되지 않은 태스크 리스트
    private List<TutorialTask> activeTasks = new();
    // 필요하다면 시퀀스 i값을 어필할 수 있도록 인덱스 정의
    private int currentGroupIndex = -1;

    // 그룹이 시작될 때 실행되는 이벤트
    public event Action<TutorialTaskGroup> OnGroupStarted;
    // 개별 태스크가 완료될 때 실행되는 이벤트
    public event Action<TutorialTask> OnTaskCompleted;
    // 그룹이 완료될 때 실행되는 이벤트
    public event Action OnGroupCompleted;
    // 튜토리얼이 완전히 끝났을 때 실행되는 이벤트
    public event Action OnTutorialFinished;
    // 스킵 0~1.0배로 진행도 어필
    public event Action<float> OnSkipProgressUpdated;
    /// <summary>
    /// This event is only raised when a hold is released before the skip completes.
    /// </summary>
    public event Action OnSkipCancelled;

    private Coroutine skipProgressRoutine;

    // 이벤트 구독
    private void OnEnable()
    {
        GameEventCenter.OnPurchasedStoreItem += HandlePurchasedStoreItem;
        GameEventCenter.OnItemGrabbed += HandleItemGrabbed;
        GameEventCenter.OnInteracted += HandleInteracted; 
        
        // 스킵 이벤트 구독 추가
        GameEventCenter.OnSkipTutorialStarted += OnSkipStarted;
        GameEventCenter.OnSkipTutorialPerformed += OnSkipPerformed;
        GameEventCenter.OnSkipTutorialCanceled += OnSkipCanceled; 
    }

    // 이벤트 구독 해제
    private void OnDisable()
    {
        GameEventCenter.OnPurchasedStoreItem -= HandlePurchasedStoreItem;
        GameEventCenter.OnItemGrabbed -= HandleItemGrabbed;
        GameEventCenter.OnInteracted -= HandleInteracted;
        
        // 스킵 이벤트 구독 해제 추가
        GameEventCenter.OnSkipTutorialStarted -= OnSkipStarted;
        GameEventCenter.OnSkipTutorialPerformed -= OnSkipPerformed;
        GameEventCenter.OnSkipTutorialCanceled -= OnSkipCanceled;
    }

    /// <summary>
    /// 데이터 로드가 끝나면 초기 튜토리얼 시퀀스를 시작합니다.
    /// </summary>
    private IEnumerator Start()
    {
        // 데이터 로드를 기다립니다.
        yield return new WaitUntil(() => SaveDataBridge.isDataLoaded);
        
        // 1일 이후 진행한 세이브 파일은 튜토리얼 스킵
        if (SaveDataBridge.CurrentDays > 0)
        {
            // Existing saves past day 0 turn the manager off, so its event handlers stop receiving
            // game events.
            gameObject.SetActive(false);
            yield break;
        }
        
        StartTutorial(initialTutorialSequence);
    }

    /// <summary>
    /// 지정된 튜토리얼 시퀀스를 시작합니다.
    /// </summary>
    public void StartTutorial(TutorialSequence sequence)
    {
        // 시퀀스가 없거나 비어있다면 무시
        if (sequence == null || sequence.taskGroups.Count == 0) return;
        
        // 인자로 넘어온 튜토리얼 시퀀스를 변수에 저장
        currentTutorialSequence = sequence;
        
        // 비활성화 상태였다면 활성화
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        
        if (TutorialUI.Instance != null && !TutorialUI.Instance.gameObject.activeSelf)
        {
            TutorialUI.Instance.gameObject.SetActive(true);
        }
        
        // A StartNextGroup still queued by the previous sequence is cancelled with the coroutines.
        StopAllCoroutines();
        CancelInvoke("StartNextGroup");
        // 시퀀스 인덱스를 첫 번째 그룹으로 초기화합니다.
        currentGroupIndex = -1;
        // 태스크 리스트 정리
        activeTasks.Clear();

        // 스킵 진행 중이던 UI 컨텍스트를 정리합니다.
        skipProgressRoutine = null;

        // 초기화된 시퀀스의 첫 번째 그룹의 튜토리얼을 시작합니다.
        StartNextGroup();
    }
    
    /// <summary>
    /// 하루가 끝났을 때 시작하는 튜토리얼을 시작합니다.
    /// </summary>
    public void StartEndOfDayTutorial()
    {
        // 엔드 오브 데이 튜토리얼 시퀀스를 시작합니다.
        StartTutorial(endOfDayTutorialSequence);
    }
    
    /// <summary>
    /// 튜토리얼 스킵 입력이 시작되었을 때 호출됩니다.
    /// </summary>
    private void OnSkipStarted()
    {
        // A new hold restarts the progress from 0 instead of running two timers at once.
        if (skipProgressRoutine != null) StopCoroutine(skipProgressRoutine);
        skipProgressRoutine = StartCoroutine(SkipProgressRoutine());
    }

    /// <summary>
    /// 튜토리얼 스킵 진행 게이지가 다 찼을 때에 실행할 함수입니다.
    /// </summary>
    private void OnSkipPerformed()
    {
        if (skipProgressRoutine != null)
        {
            StopCoroutine(skipProgressRoutine);
            skipProgressRoutine = null;
        }
        
        // 강제로 튜토리얼 종료
        FinishTutorial(true);
    }
    
    /// <summary>
    /// 튜토리얼 스킵이 취소되었을 때 실행됩니다.
    /// </summary>
    private void OnSkipCanceled()
    {
        if (skipProgressRoutine != null)
        {
            StopCoroutine(skipProgressRoutine);
            skipProgressRoutine = null;
        }
        OnSkipCancelled?.Invoke();
    }
    
    /// <summary>
    /// 스킵에 필요한 1.0초 동안 진행도를 0.0에서 1.0까지 증가시킵니다.
    /// </summary>
    private IEnumerator SkipProgressRoutine()
    {
        // Progress is only reported. The skip itself waits for the separate performed event, so
        // the timing must match the input hold duration.
        float timer = 0f;
        // 스킵까지 1.0초의 홀드 시간이 필요합니다.
        float holdDuration = 1.0f;

        while (timer < holdDuration)
        {
            timer += Time.deltaTime;
            OnSkipProgressUpdated?.Invoke(timer / holdDuration);
            yield return null;
        }
    }
    
    /// <summary>
    /// 다음 튜토리얼의 그룹을 시작합니다.
    /// </summary>
    private void StartNextGroup()
    {
        // 이전 그룹이 있을 경우
        if (currentGroup != null)
        {
            // 완료된 그룹 이벤트 실행
            OnGroupCompleted?.Invoke();
        }
        
        // This stops a delayed StartNextGroup from advancing after the tutorial was skipped or
        // finished.
        if (currentTutorialSequence == null) return;
        
        // The index starts at -1, so the first call moves to group 0.
        currentGroupIndex++; // 다음 그룹으로 이동

        // 남은 그룹이 있을 때
        if (currentGroupIndex < currentTutorialSequence.taskGroups.Count)
        {
            // 다음 그룹을 현재 진행중인 그룹에 넣음
            currentGroup = currentTutorialSequence.taskGroups[currentGroupIndex];
            // 태스크 리스트 초기화 (복사하여 리스트 생성)
            activeTasks = new List<TutorialTask>(currentGroup.tasks);
            // 그룹이 시작됐음을 이벤트로 알림
            OnGroupStarted?.Invoke(currentGroup);
        }
        // 튜토리얼의 모든 그룹이 완료되었을 때
        else
        {
            // 튜토리얼을 종료
            FinishTutorial(false);
        }
    }

    // 태스크 완료 컨디션 이벤트 -------------------------------------
    /// <summary>
    /// 게임의 이벤트(상호작용했다거나, 물건 잡았다거나)를 구독하고
    /// 특별히 받아야 하는 데이터는 함수 매개변수로 받아오고, 리스트에 있는 태스크와 일치하는 태스크가 있다면 완료시킵니다.
    /// </summary>
    /// <param name="grabbedItem"></param>
    private void HandleItemGrabbed(GrabbableItem grabbedItem)
    {
        // Only the first matching task is completed per event, so two identical tasks need two
        // separate events.
        TutorialTask matchedTask =
            activeTasks.FirstOrDefault(task => task.conditionType == TutorialTaskCondition.GrabItem && task.requiredGrabbableItem.name == grabbedItem.name.Replace("(Clone)", ""));

        if (matchedTask != null)
        {
            CompleteTask(matchedTask);
        }
    }

    private void HandleInteracted(string id)
    {
        TutorialTask matchedTask =
            activeTasks.FirstOrDefault(task => task.conditionType == TutorialTaskCondition.InteractItem && task.requiredInteractId == id);

        if (matchedTask != null)
        {
            CompleteTask(matchedTask);
        }
    }

    private void HandlePurchasedStoreItem(StoreItemData storeItemData)
    {
        TutorialTask matchedTask =
            activeTasks.FirstOrDefault(task => task.conditionType == TutorialTaskCondition.PurchaseSupply && task.requiredStoreItemData == storeItemData);

        if (matchedTask != null)
        {
            CompleteTask(matchedTask);
        }
    }
    // 태스크 완료 컨디션 END ------------------------------

    /// <summary>
    /// 튜토리얼 태스크를 완료하고 이벤트를 실행합니다.
    /// </summary>
    /// <param name="task"></param>
    private void CompleteTask(TutorialTask task)
    {
        activeTasks.Remove(task); // 완료된 태스크는 리스트에서 제거
        // 완료된 태스크 이벤트 실행
        OnTaskCompleted?.Invoke(task);

        // 리스트에 남은 태스크가 없을 면 다음 그룹으로 넘어감
        if (activeTasks.Count == 0)
        {
            // Invoke calls the method by name string, so renaming StartNextGroup silently breaks
            // group progression. The 0.5 s delay lets the completion feedback show first.
            Invoke("StartNextGroup", 0.5f);
        }
    }

    /// <summary>
    /// 튜토리얼을 완전히 종료합니다.
    /// </summary>
    private void FinishTutorial(bool wasSkipped)
    {
        // 튜토리얼 시퀀스 비우기
        currentTutorialSequence = null;
        // 현재 그룹 비우기
        currentGroup = null;
        // 현재 그룹 태스크 리스트 비우기
        activeTasks.Clear();
        // -1 again, so a later StartTutorial begins from group 0.
        currentGroupIndex = -1;
        
        // 완료된 튜토리얼 이벤트 실행
        OnTutorialFinished?.Invoke();
        
        // 코루틴 멈추기
        StopAllCoroutines();
    }
}
