using UnityEngine;

/// <summary>
/// Frame rate counter shown on screen; the settings only keep a reference to it.
/// </summary>
public class TextFPSCounter : MonoBehaviour
{
}
