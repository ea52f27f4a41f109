/*
 * Moves a shop customer through a navigation-driven state machine and reports the outcome of its
 * order. Initialize starts the walk toward the exit point. Entering a trigger tagged
 * RegisterSearchArea switches to searching, which either reserves a register lane or gives up and
 * leaves. Update watches for arrival at the lane, where ChangeState stops the agent and hands a
 * random order to the lane. One of the public OnOrder methods then adds a positive or negative
 * rating and sends the customer back to the exit, and reaching it destroys the object.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.AI;

#region Customer Controller

public class CustomerController : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private CustomerState currentState;

    [SerializeField] private Transform exitPosTf;

    [Header("Settings")]
    [SerializeField] private Animator animator;

    [SerializeField] private CustomerIkControl customerIkControl;

    [SerializeField] private GameObject bagObj;
    [SerializeField] private GameObject phoneObj;

    [SerializeField] private Transform bagKeepIkPosTf;

    private NavMeshAgent agent;
    /// <summary>
    /// Set only when FindAvailableRegister gets a lane. The MovingToRegister and WaitingAtRegister
    /// entries and the bag routine all read it, so none of them may run before a lane is found.
    /// </summary>
    private RegisterLane targetLane;
    public CustomerState CurrentState => currentState;

    private void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        bagObj.SetActive(false);
        phoneObj.SetActive(false);
    }

    /// <summary>
    /// ChangeState moves the NavMeshAgent that Awake fetched, so this has to be called after Awake
    /// has run, for example right after instantiation.
    /// </summary>
    public void Initialize(Transform exitPos)
    {
        exitPosTf = exitPos;
        ChangeState(CustomerState.MovingToShop);
    }

    private void Update()
    {
        // The walk animation follows only the agent's stopped flag, so a customer that is stopped
        // while waiting or being served plays no walk cycle.
        animator.SetBool("Walk", !agent.isStopped);
        // Lerp with t = deltaTime * 4 closes a fixed fraction of the remaining turn each frame. At
        // 60 fps that is about 0.067, or roughly 6.7% of the gap per frame.
        if (!agent.isStopped && agent.desiredVelocity.sqrMagnitude > 0f)
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(agent.desiredVelocity.normalized, Vector3.up), Time.deltaTime * 4f);

        switch (currentState)
        {
            // FindAvailableRegister always changes the state, whether to MovingToRegister or
            // Leaving, so this case runs for a single frame.
            case CustomerState.SearchingForRegister:
                FindAvailableRegister();
                break;

            case CustomerState.MovingToRegister:
                // remainingDistance is not reliable while a path is still being computed, hence
                // the pathPending guard. The 0.01 margin and the near-zero velocity test make
                // arrival count only once the agent has actually come to rest.
                if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance + 0.01f && Mathf.Approximately(agent.velocity.sqrMagnitude, 0f))
                    OnDestinationReached();
                break;

            case CustomerState.Leaving:
                if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance + 0.01f)
                {
                    // This is the same arrival rule as the register case. Here
                    // OnDestinationReached destroys the customer.
                    if (Mathf.Approximately(agent.velocity.sqrMagnitude, 0f))
                        OnDestinationReached();
                }

                break;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only the first walk reacts, so leaving customers passing the same trigger do not search
        // again.
        if (currentState == CustomerState.MovingToShop && other.CompareTag("RegisterSearchArea"))
            ChangeState(CustomerState.SearchingForRegister);
    }

    private void OnDestinationReached()
    {
        switch (currentState)
        {
            case CustomerState.MovingToRegister:
                ChangeState(CustomerState.WaitingAtRegister);
                break;
            case CustomerState.Leaving:
                Destroy(gameObject);
                break;
        }
    }

    private void FindAvailableRegister()
    {
        var isShopOpen = SingletonMonoBehaviour<ActiveGameManager>.Instance.IsShopOpenAndOpenTime;
        if (!isShopOpen)
        {
            ChangeState(CustomerState.Leaving);
            return;
        }

        // A null result means no lane could be reserved, and the customer leaves without an order.
        var availableLane = SingletonMonoBehaviour<CustomerOrderManager>.Instance.FindAndReserveAvailableLane(this);

        if (availableLane != null)
        {
            targetLane = availableLane;
            ChangeState(CustomerState.MovingToRegister);
        }
        else
        {
            ChangeState(CustomerState.Leaving);
        }
    }

    /// <summary>
    /// The state is stored first and then its entry actions run once per call. Update only polls
    /// for arrival and never repeats these actions.
    /// </summary>
    private void ChangeState(CustomerState newState)
    {
        currentState = newState;
        switch (currentState)
        {
            case CustomerState.MovingToShop:
                agent.isStopped = false;
                // Both the walk in and the walk out target the same exit transform. Only the
                // search trigger turns this walk toward a register.
                agent.SetDestination(exitPosTf.position);
                break;
            case CustomerState.MovingToRegister:
                agent.isStopped = false;
                agent.SetDestination(targetLane.waitPosTf.position);
                targetLane.ReserveForCustomer(this);
                break;
            case CustomerState.WaitingAtRegister:
                agent.isStopped = true;
                // The rotation snaps to the wait point's facing instead of turning gradually,
                // because the Update turn only runs while the agent moves.
                transform.rotation = targetLane.waitPosTf.rotation;
                var order = SingletonMonoBehaviour<CustomerOrderManager>.Instance.GenerateRandomOrder();
                targetLane.ArriveAndShowOrder(order);
                break;
            case CustomerState.Leaving:
                agent.isStopped = false;
                agent.SetDestination(exitPosTf.position);
                break;
        }
    }

    public void OnOrderSuccess()
    {
        // The positive value goes both to the live session stats and to saved data. The state
        // stays WaitingAtRegister until the routine below switches to Leaving.
        SingletonMonoBehaviour<ActiveGameManager>.Instance.AddRatingStats(SingletonMonoBehaviour<ResourceManager>
           .Instance.CurrentGameBalance.positiveRatingValue);
        SaveDataBridge.AddRating(SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance.positiveRatingValue);
        StartCoroutine(GrabBagAndLeaveRoutine());
    }

    public void OnOrderFail()
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(
            SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.not_match_order"),
            true);
        SingletonMonoBehaviour<ActiveGameManager>.Instance.AddRatingStats(SingletonMonoBehaviour<ResourceManager>
           .Instance.CurrentGameBalance.negativeRatingValue);
        SaveDataBridge.AddRating(SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance.negativeRatingValue);
        ChangeState(CustomerState.Leaving);
    }

    /// <summary>
    /// These steps run on fixed waits that total 2.6 s. Purchase fires at 0.7 s, the lane's bag is
    /// swapped for the carried bag at 2.1 s, and the customer leaves at 2.6 s.
    /// </summary>
    private IEnumerator GrabBagAndLeaveRoutine()
    {
        phoneObj.SetActive(true);
        customerIkControl.SetLookAtTarget(targetLane.purchaseLookIkPosTf, 0f);
        customerIkControl.SetLookAtWeight(0.7f, 0.6f);
        yield return new WaitForSeconds(0.2f);
        customerIkControl.SetLeftHandPos(targetLane.purchaseIkPosTf.position, targetLane.purchaseIkPosTf.rotation);
        customerIkControl.SetLeftHandWeight(1f, 0.5f);
        yield return new WaitForSeconds(.5f);
        targetLane.Purchase();
        yield return new WaitForSeconds(.5f);
        customerIkControl.SetLeftHandWeight(0f, 0.3f);

        yield return new WaitForSeconds(0.3f);

        customerIkControl.SetLookAtTarget(targetLane.bagLookIkPosTf, 0.6f);
        yield return new WaitForSeconds(0.1f);
        customerIkControl.SetRightHandPos(targetLane.bagGrabIkPosTf.position, targetLane.bagGrabIkPosTf.rotation);
        customerIkControl.SetRightHandWeight(1f, 0.5f);

        yield return new WaitForSeconds(.5f);
        // The lane's bag is removed before the held copy appears, so the bag is never drawn twice.
        targetLane.paperBagSubmitPos.DestroyBag();
        bagObj.SetActive(true);
        yield return new WaitForSeconds(0.2f);

        customerIkControl.MoveRightHandPos(bagKeepIkPosTf.position, bagKeepIkPosTf.rotation, 0.3f);

        yield return new WaitForSeconds(0.3f);

        customerIkControl.SetLookAtWeight(0f, 2f);
        // A right-hand weight of 0.8 is kept while walking out, so the hand stays near the bag
        // position instead of fully releasing.
        customerIkControl.SetRightHandWeight(0.8f, 0.5f);
        ChangeState(CustomerState.Leaving);
    }

    public void OnOrderReject()
    {
        // Same rating penalty and exit as OnOrderFail, but without the center message.
        SingletonMonoBehaviour<ActiveGameManager>.Instance.AddRatingStats(SingletonMonoBehaviour<ResourceManager>
           .Instance.CurrentGameBalance.negativeRatingValue);
        SaveDataBridge.AddRating(SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance.negativeRatingValue);
        ChangeState(CustomerState.Leaving);
    }

    public void OnOrderTimeOver()
    {
        // Identical to OnOrderReject. Only the caller's reason differs.
        SingletonMonoBehaviour<ActiveGameManager>.Instance.AddRatingStats(SingletonMonoBehaviour<ResourceManager>
           .Instance.CurrentGameBalance.negativeRatingValue);
        SaveDataBridge.AddRating(SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance.negativeRatingValue);
        ChangeState(CustomerState.Leaving);
    }
}
#endregion
