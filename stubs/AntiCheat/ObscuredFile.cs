// Stand-in for CodeStage.AntiCheat.Storage.ObscuredFile: a file in Application.persistentDataPath,
// AES-CBC encrypted with a key from the settings' password and sealed with an HMAC, so a file
// written under another password does not read back (the result says so).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.Storage
{
    public struct ObscuredFileError
    {
        readonly string message;

        internal ObscuredFileError(string message)
        {
            this.message = message;
        }

        public override string ToString() => message ?? "No error";
    }

    public struct WriteOperationResult
    {
        public bool Success { get; internal set; }
        public ObscuredFileError Error { get; internal set; }
    }

    public struct ReadOperationResult
    {
        public bool Success { get; internal set; }
        public byte[] Data { get; internal set; }
        public ObscuredFileError Error { get; internal set; }
    }

    public class ObscuredFile
    {
        const int IvSize = 16;
        const int MacSize = 32;

        readonly string filePath;
        readonly byte[] aesKey;
        readonly byte[] macKey;

        public ObscuredFile(string fileName, ObscuredFileSettings settings)
        {
            filePath = Path.Combine(Application.persistentDataPath, fileName);
            // SHA-512 of the password: the first half keys AES, the second the HMAC.
            var keys = SHA512.HashData(Encoding.UTF8.GetBytes(settings?.encryption?.password ?? ""));
            aesKey = keys.AsSpan(0, 32).ToArray();
            macKey = keys.AsSpan(32, 32).ToArray();
        }

        public bool FileExists => File.Exists(filePath);

        public WriteOperationResult WriteAllBytes(byte[] data)
        {
            try
            {
                var iv = RandomNumberGenerator.GetBytes(IvSize);
                byte[] cipher;
                using (var aes = Aes.Create())
                {
                    aes.Key = aesKey;
                    cipher = aes.EncryptCbc(data, iv);
                }
                var body = new byte[IvSize + cipher.Length];
                iv.CopyTo(body, 0);
                cipher.CopyTo(body, IvSize);
                var mac = HMACSHA256.HashData(macKey, body);
                var file = new byte[body.Length + MacSize];
                body.CopyTo(file, 0);
                mac.CopyTo(file, body.Length);
                File.WriteAllBytes(filePath, file);
                return new WriteOperationResult { Success = true };
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new WriteOperationResult { Error = new ObscuredFileError("Write failed: " + e.Message) };
            }
        }

        public ReadOperationResult ReadAllBytes()
        {
            byte[] file;
            try
            {
                if (!File.Exists(filePath)) return Fail("File not found: " + filePath);
                file = File.ReadAllBytes(filePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return Fail("Read failed: " + e.Message);
            }
            if (file.Length < IvSize + 16 + MacSize) return Fail("Data is damaged.");
            var body = file.AsSpan(0, file.Length - MacSize);
            var mac = HMACSHA256.HashData(macKey, body);
            if (!CryptographicOperations.FixedTimeEquals(mac, file.AsSpan(file.Length - MacSize)))
            {
                return Fail("Data is damaged or was written with another password.");
            }
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                var data = aes.DecryptCbc(body.Slice(IvSize), body.Slice(0, IvSize));
                return new ReadOperationResult { Success = true, Data = data };
            }
        }

        public void Delete()
        {
            if (File.Exists(filePath)) File.Delete(filePath);
        }

        static ReadOperationResult Fail(string message) => new ReadOperationResult { Error = new ObscuredFileError(message) };
    }
}
