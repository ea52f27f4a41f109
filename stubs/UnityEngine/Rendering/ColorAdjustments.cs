// Stand-in for UnityEngine.Rendering.Universal.ColorAdjustments: the exposure override the game sets.
using UnityEngine.Rendering;

namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
    }
}
