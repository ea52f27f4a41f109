/*
 * Runs a scripted delivery. Ordered items are queued as prefabs, and StartDelivery plays a
 * coroutine that drives a truck from a start point to a stop point, spawns one box per queued
 * prefab at the box points, waits, then drives the truck to an exit point and hides it.
 * isDeliveryActive stays true through the drive in and the stop, and turns false before the truck
 * leaves. IsDeliveryStillOutside reports whether spawned boxes are still parented under the
 * drop-off points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeliveryManager : SingletonMonoBehaviour<DeliveryManager>
{
    [Header("Status")]
    public bool isDeliveryActive = false;

    /// <summary>
    /// Filled by AddDeliveryItem and cleared once its boxes are spawned; box i is placed at
    /// boxPosTfs[i], so the count must not exceed the number of box points.
    /// </summary>
    [SerializeField] private List<GameObject> deliveryObjectList;

    [Header("Settings")]
    [SerializeField] private AudioClip deliveryEndSound;
    [SerializeField] private GameObject truckObj;
    [SerializeField] private AnimationCurve truckMoveCurve;
    [SerializeField] private Transform[] boxPosTfs;
    /// <summary>
    /// Index 0 is the truck's start pose, 1 the stop point and 2 the exit point.
    /// </summary>
    [SerializeField] private Transform[] truckModePosTfs;

    [SerializeField] private float moveDuration = 10f;
    [SerializeField] private float stopDuration = 5f;

    private Coroutine deliveryRoutine;

    /// <summary>
    /// Boxes are counted by parenting, so taking a box off its point is what makes this false.
    /// </summary>
    public bool IsDeliveryStillOutside
    {
        get
        {
            for (int i = 0; i < boxPosTfs.Length; i++)
            {
                if (boxPosTfs[i].childCount > 0)
                    return true;
            }

            return false;
        }
    }

    void Start()
    {
        truckObj.SetActive(false);
    }

    public void AddDeliveryItem(StoreItemData itemData)
    {
        deliveryObjectList.Add(itemData.deliveryPrefab);
    }

    public void StartDelivery()
    {
        // A call during an active delivery is ignored rather than restarting it.
        if (isDeliveryActive) return;

        if (deliveryRoutine != null)
        {
            StopCoroutine(deliveryRoutine);
            deliveryRoutine = null;
        }

        deliveryRoutine = StartCoroutine(DeliveryRoutine());
    }

    private IEnumerator DeliveryRoutine()
    {
        isDeliveryActive = true;

        truckObj.transform.position = truckModePosTfs[0].position;
        truckObj.transform.rotation = truckModePosTfs[0].rotation;

        truckObj.SetActive(true);

        Vector3 nextPos = truckModePosTfs[1].position;
        float elapsedTime = 0f;

        // With the default moveDuration of 10 and 2.5 s elapsed, t = 0.25, and the curve's value
        // at 0.25 picks the point between start and stop. The loop can end with t just below 1, so
        // the position is snapped afterwards.
        while (elapsedTime < moveDuration)
        {
            float t = elapsedTime / moveDuration; // 0〜1 の割合
            truckObj.transform.position = Vector3.Lerp(truckModePosTfs[0].position, nextPos, truckMoveCurve.Evaluate(t));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        truckObj.transform.position = nextPos;

        // The stop is split in halves: boxes appear after the first half (2.5 s with the default
        // 5) and the truck leaves after the second.
        yield return new WaitForSeconds(stopDuration / 2);

        for (int i = 0; i < deliveryObjectList.Count; i++)
        {
            var box = Instantiate(deliveryObjectList[i], boxPosTfs[i].position, boxPosTfs[i].rotation);
            // This parenting is what IsDeliveryStillOutside checks.
            box.transform.SetParent(boxPosTfs[i]);

            // Spawns one box per frame.
            yield return null;
        }

        deliveryObjectList.Clear();

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(deliveryEndSound);

        yield return new WaitForSeconds(stopDuration / 2);

        // The flag drops here, while the truck is still driving away.
        isDeliveryActive = false;

        SingletonMonoBehaviour<PcMonitorUi>.Instance.marketPage.CloseOrderCompletePopUp();

        nextPos = truckModePosTfs[2].position;
        elapsedTime = 0f;

        while (elapsedTime < moveDuration)
        {
            float t = elapsedTime / moveDuration;
            truckObj.transform.position = Vector3.Lerp(truckModePosTfs[1].position, nextPos, truckMoveCurve.Evaluate(t));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        truckObj.transform.position = nextPos;

        truckObj.SetActive(false);

        // Cleared so the next StartDelivery finds no running routine.
        deliveryRoutine = null;
    }
}
