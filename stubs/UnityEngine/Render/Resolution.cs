// Stand-in for UnityEngine.Resolution and RefreshRate: a display mode.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;

        public double value => denominator == 0 ? 0.0 : (double)numerator / denominator;
    }

    /// <summary>
    /// Unlike Unity, no deprecated int refreshRate; only refreshRateRatio.
    /// </summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public RefreshRate refreshRateRatio { get; set; }
    }
}
