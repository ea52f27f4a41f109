// Stand-in for UnityEngine.Animator and AvatarIKGoal: ignores the parameters and IK goals set on it;
// nothing is animated.
namespace UnityEngine
{
    /// <summary>
    /// Unity also defines LeftFoot = 0 and RightFoot = 1; only the hand goals exist here.
    /// </summary>
    public enum AvatarIKGoal
    {
        LeftHand = 2,
        RightHand = 3,
    }

    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
        }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
        {
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
        }

        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
        {
        }
    }
}
