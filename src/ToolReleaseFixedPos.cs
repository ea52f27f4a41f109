/*
 * Holds a disable flag, a target ToolData and a release Transform, with no behaviour of its own.
 */
using UnityEngine;

public class ToolReleaseFixedPos : MonoBehaviour
{
    public bool isDisable;
    public ToolData targetToolData;
    public Transform releasePosTf;
}
