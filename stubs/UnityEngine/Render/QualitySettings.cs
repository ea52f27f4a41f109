// Stand-in for UnityEngine.QualitySettings: keeps the quality level and vSyncCount set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level;

        static QualitySettings()
        {
            Engine.ResetHooks += () =>
            {
                level = 0;
                vSyncCount = 1;
            };
        }

        public static int vSyncCount { get; set; } = 1;

        /// <summary>
        /// Only stores the index, unchecked; Unity also applies that level's settings.
        /// </summary>
        public static void SetQualityLevel(int index) => level = index;

        public static int GetQualityLevel() => level;
    }
}
