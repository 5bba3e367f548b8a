// Stand-in for ManagedSteam (the Steamworks wrapper the achievements use). There is no Steam client on this machine:
// Steam.Initialize gives an interface whose stats (achievements) are kept in memory (StoreStats has nowhere to send them), whose user is in no clan
// (Steam group) and whose overlay never opens.
using System;
using System.Collections.Generic;
using ManagedSteam.CallbackStructures;

namespace ManagedSteam
{
    public struct SteamID
    {
        public ulong AsUInt64;
    }

    public interface IStats
    {
        bool SetAchievement(string _name);
        bool StoreStats();
    }

    public interface IFriends
    {
        event Action<GameOverlayActivated> GameOverlayActivated;
        int GetClanCount();
        SteamID GetClanByIndex(int _index);
    }

    public class Steam
    {
        public static Steam Instance { get; private set; }
        public IFriends Friends { get; private set; }
        public IStats Stats { get; private set; }

        Steam() { Friends = new MemoryFriends(); Stats = new MemoryStats(); }

        public static Steam Initialize() { return Instance ?? (Instance = new Steam()); }
        public static void Shutdown() { Instance = null; }

        class MemoryStats : IStats
        {
            readonly HashSet<string> m_achieved = new HashSet<string>();
            public bool SetAchievement(string _name) { m_achieved.Add(_name); return true; }
            public bool StoreStats() { return Instance != null; }
        }

        class MemoryFriends : IFriends
        {
            readonly List<SteamID> m_clans = new List<SteamID>();
            public event Action<GameOverlayActivated> GameOverlayActivated;
            public int GetClanCount() { return m_clans.Count; }
            public SteamID GetClanByIndex(int _index) { return m_clans[_index]; }
        }
    }
}
