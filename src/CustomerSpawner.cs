/*
 * Spawns customers at random spawn points, one at a time, while the shop is open and the day clock
 * runs.
 */
using UnityEngine;

public class CustomerSpawner : MonoBehaviour
{
    //お客さんの生成頻度（秒単位）
    private float spawnInterval = 4;

    [Header("Status")]
    [SerializeField] private float nextSpawnTime;
    [SerializeField] private bool isSpawning = false;
    [Header("Settings")]
    [SerializeField] private GameObject[] customerPfs;
    [SerializeField] private Transform[] spawnPosTf;
    [SerializeField] private Transform[] leavePosTf;

    // Update is called once per frame
    void Update()
    {
        //生成が待機時間を超え かつ 生成中でなければ 生成する
        if
        (
                Time.time >= nextSpawnTime
                && !isSpawning
        )
        {
            StartCoroutine(SpawnCustomerRoutine());
            // The next attempt comes 2 to 5.2 seconds later (4 × 0.5 to 4 × 1.3), and the timer
            // moves on even when the routine exits at once because the shop is closed.
            nextSpawnTime = Time.time + spawnInterval *  Random.Range(0.5f, 1.3f);
        }
    }

    private System.Collections.IEnumerator SpawnCustomerRoutine()
    {
        if(!ActiveGameManager.Instance.isShopOpen) yield break;

        if (!DayTimeManager.Instance.isDayTimeActive) yield break;

        // Blocks new routines until the asynchronous instantiation finishes.
        isSpawning = true;

        //生成位置
        int spawnIndex = Random.Range(0, spawnPosTf.Length);

        // The same index picks the leave point, so spawnPosTf and leavePosTf are paired by
        // position and leavePosTf must be at least as long.
        var op = Object.InstantiateAsync(customerPfs[Random.Range(0, customerPfs.Length)],
            spawnPosTf[spawnIndex].position, Quaternion.identity);

        yield return new WaitUntil(() => op.isDone);

        op.Result[0].GetComponent<CustomerController>().Initialize(leavePosTf[spawnIndex]);

        isSpawning = false;
    }
}
