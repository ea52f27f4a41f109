/*
 * Empty component that serves as the item type of MentaikoStack.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MentaikoFillet : MonoBehaviour
{
}
