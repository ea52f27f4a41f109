// Stand-in for the Steamworks sign-in and licence service: the OS user's name and an ID derived
// from it, achievements kept in memory, and no licence (BIsSubscribed is always false).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public bool IsValid() => m_SteamID != 0;

        public override string ToString() => m_SteamID.ToString();
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public abstract class Callback
    {
    }

    // Nothing ever dispatches a callback here, so the handler is not kept.
    public sealed class Callback<T> : Callback
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>();
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => Environment.UserName;
    }

    public static class SteamUser
    {
        // An individual-account ID whose low 32 bits come from a hash of the OS user name.
        public static CSteamID GetSteamID()
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.UserName));
            uint account = BitConverter.ToUInt32(hash, 0) | 1u;
            return new CSteamID(0x0110000100000000UL | account);
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t(480);
    }

    public static class SteamApps
    {
        // No licence can be confirmed here.
        public static bool BIsSubscribed() => false;
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> achievements = new HashSet<string>();

        static SteamUserStats()
        {
            Engine.ResetHooks += achievements.Clear;
        }

        public static bool SetAchievement(string pchName)
        {
            achievements.Add(pchName);
            return true;
        }

        public static bool StoreStats() => true;
    }
}
