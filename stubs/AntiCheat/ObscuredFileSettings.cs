// Stand-in for the CodeStage.AntiCheat.Storage settings of ObscuredFile: only the password is
// used; the device lock, the location and the two flags are ignored.
namespace CodeStage.AntiCheat.Storage
{
    public enum DeviceLockLevel
    {
        None,
    }

    public enum DeviceLockTamperingSensitivity
    {
        Paranoid,
    }

    public enum ObscuredFileLocation
    {
        PersistentData,
    }

    public class DeviceLockSettings
    {
        public DeviceLockSettings(DeviceLockLevel level, DeviceLockTamperingSensitivity sensitivity)
        {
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

        public ObscuredFileSettings(EncryptionSettings encryptionSettings, DeviceLockSettings deviceLockSettings,
            ObscuredFileLocation location, bool flag1, bool flag2)
        {
            encryption = encryptionSettings;
        }
    }
}
