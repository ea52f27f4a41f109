// Stand-in for Unity.Cinemachine.CinemachineVirtualCameraBase, CinemachineCamera and LensSettings:
// a camera that keeps its lens; nothing is drawn.
using System;
using UnityEngine;

namespace Unity.Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;

        public static LensSettings Default => new LensSettings { FieldOfView = 40f };
    }

    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
    }

    public class CinemachineCamera : CinemachineVirtualCameraBase
    {
        public LensSettings Lens = LensSettings.Default;
    }
}
