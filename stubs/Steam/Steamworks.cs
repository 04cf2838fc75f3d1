// Stand-in for Facepunch.Steamworks: Steam is not running here. A client is not valid unless a test says the service
// is available; achievements it triggers are recorded in memory only.
using System;
using System.Collections.Generic;

namespace Facepunch.Steamworks
{
    public static class Config
    {
        public static void ForUnity(string platform)
        {
        }
    }

    public class Client : IDisposable
    {
        /// <summary>
        /// Whether a new Client connects (IsValid). Off by default: no Steam, saves go to the Default folder.
        /// </summary>
        public static bool ServiceAvailable { get; set; }

        internal static readonly List<string> triggered = new List<string>();

        /// <summary>
        /// The achievement ids triggered on a valid client since the last reset, in order.
        /// </summary>
        public static IReadOnlyList<string> TriggeredAchievements
        {
            get { return triggered.AsReadOnly(); }
        }

        public Client(uint appId)
        {
            AppId = appId;
            IsValid = ServiceAvailable;
            SteamId = 76561197960265728UL;
            Achievements = new Achievements(this);
            Stats = new Stats();
        }

        public bool IsValid { get; private set; }

        public uint AppId { get; private set; }

        public ulong SteamId { get; private set; }

        public Achievements Achievements { get; private set; }

        public Stats Stats { get; private set; }

        public void Dispose()
        {
            IsValid = false;
        }

        internal static void ResetStatics()
        {
            ServiceAvailable = false;
            triggered.Clear();
        }
    }

    public class Achievements
    {
        private readonly Client client;

        internal Achievements(Client client)
        {
            this.client = client;
        }

        /// <summary>
        /// Records the id and returns true; false when the client is not valid.
        /// </summary>
        public bool Trigger(string id, bool apply = true)
        {
            if (!client.IsValid)
            {
                return false;
            }
            if (!Client.triggered.Contains(id))
            {
                Client.triggered.Add(id);
            }
            return true;
        }
    }

    public class Stats
    {
        public bool StoreStats()
        {
            return true;
        }
    }
}
