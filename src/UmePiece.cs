/*
 * Empty component used as the element type of UmeboshiJar's stack.
 */
using UnityEngine;

public class UmePiece : MonoBehaviour
{

}
