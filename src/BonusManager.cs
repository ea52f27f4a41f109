/*
 * Keeps the distinct Manekineko objects that are placed and turns their count into a price
 * multiplier of 1 plus 0.5 per object: none gives 1.0, and two give 2.0.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BonusManager : SingletonMonoBehaviour<BonusManager>
{
    // ボーナスに設置されているマネキネコのリスト
    [Header("Status")]
    [SerializeField] private List<Manekineko> manekinekoList = new();

    // マネキネコの設置によって変動する会計用ボーナスの値
    public ObscuredFloat ManekinekoPriceBoost => manekinekoList.Count > 0 ? (1f + MANEKINEKO_PRICE_BOOST * manekinekoList.Count) : 1f;

    private static readonly ObscuredFloat MANEKINEKO_PRICE_BOOST = 0.5f;

    public void AddMenekinekoToList(Manekineko neko)
    {
        // Duplicates are ignored, so each object counts once toward the boost.
        if (manekinekoList.Contains(neko)) return;
        manekinekoList.Add(neko);
    }

    public void RemoveMenekinekoFromList(Manekineko neko)
    {
        if (!manekinekoList.Contains(neko)) return;
        manekinekoList.Remove(neko);
    }
}
