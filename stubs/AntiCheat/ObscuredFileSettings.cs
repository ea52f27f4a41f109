// Stand-in for the CodeStage.AntiCheat.Storage settings of ObscuredFile: only the password is
// used; the device lock and the two flags are kept and ignored.
namespace CodeStage.AntiCheat.Storage
{
    public enum DeviceLockLevel
    {
        None,
    }

    public enum DeviceLockTamperingSensitivity
    {
        Disabled,
        Normal,
        Paranoid,
    }

    public enum ObscuredFileLocation
    {
        PersistentData,
    }

    public class DeviceLockSettings
    {
        internal readonly DeviceLockLevel level;
        internal readonly DeviceLockTamperingSensitivity sensitivity;

        public DeviceLockSettings(DeviceLockLevel level, DeviceLockTamperingSensitivity sensitivity)
        {
            this.level = level;
            this.sensitivity = sensitivity;
        }
    }

    public class EncryptionSettings
    {
        internal readonly string password;

        public EncryptionSettings(string password)
        {
            this.password = password ?? "";
        }
    }

    public class ObscuredFileSettings
    {
        internal readonly EncryptionSettings encryption;
        internal readonly DeviceLockSettings deviceLock;
        internal readonly ObscuredFileLocation location;
        internal readonly bool flag1;
        internal readonly bool flag2;

        public ObscuredFileSettings(EncryptionSettings encryptionSettings, DeviceLockSettings deviceLockSettings,
            ObscuredFileLocation location, bool flag1, bool flag2)
        {
            encryption = encryptionSettings;
            deviceLock = deviceLockSettings;
            this.location = location;
            this.flag1 = flag1;
            this.flag2 = flag2;
        }
    }
}
