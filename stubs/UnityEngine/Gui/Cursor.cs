// Stand-in for UnityEngine.Cursor and CursorLockMode: keeps the lock state and visibility set.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Locked,
    }

    public class Cursor
    {
        static Cursor()
        {
            Engine.ResetHooks += () =>
            {
                lockState = CursorLockMode.None;
                visible = true;
            };
        }

        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;

        public static bool visible { get; set; } = true;
    }
}
