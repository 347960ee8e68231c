/*
 * Holds per-player gold and the Drones counts in static dictionaries keyed by Key(master). It
 * applies the gold changes made at stage start, on kills and on purchases. Entries persist until
 * ResetRun clears both maps.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MultiBazar
{
    internal static class BazarLog
    {
        /// <summary>
        /// Swallows logging failures so a message never makes its caller fail.
        /// </summary>
        public static void Inform(string text)
        {
            try
            {
                MultiBazarPlugin.Log.LogInfo(text);
            }
            catch
            {
            }
        }
    }

    internal static class BazarState
    {
        /// <summary>
        /// Maps Key(master) to current gold; a missing key means 0.
        /// </summary>
        public static readonly Dictionary<int, int> Gold = new Dictionary<int, int>();
        /// <summary>
        /// Maps Key(master) to a count that HandleStageStart multiplies by DroneInterval and pays
        /// out at each stage start.
        /// </summary>
        public static readonly Dictionary<int, int> Drones = new Dictionary<int, int>();

        public static int GetGold(CharacterMaster master)
        {
            if (!master) return 0;
            return Gold.TryGetValue(Key(master), out var gold) ? gold : 0;
        }

        /// <summary>
        /// Ignores zero amounts and null masters. Results clamp at 0, so 30 plus -50 stores 0.
        /// </summary>
        public static void AddGold(CharacterMaster master, int amount, bool log = false)
        {
            if (!master || amount == 0) return;
            int key = Key(master);
            int before = Gold.TryGetValue(key, out var current) ? current : 0;
            int after = Mathf.Max(0, before + amount);
            Gold[key] = after;
            if (log) BazarLog.Inform("Голда " + before + " -> " + after);
        }

        /// <summary>
        /// Spends only when the balance covers the amount. For example, 100 against 120 returns
        /// false and leaves the gold unchanged.
        /// </summary>
        public static bool TrySpend(CharacterMaster master, int amount)
        {
            if (!master) return false;
            int key = Key(master);
            int current = Gold.TryGetValue(key, out var value) ? value : 0;
            if (current < amount) return false;
            Gold[key] = current - amount;
            return true;
        }

        public static void ResetRun()
        {
            Gold.Clear();
            Drones.Clear();
        }

        public static void HandleStageStart()
        {
            // Every player's master is credited, also on a server with no local user.
            var masters = PlayerMasters();

            if (MultiBazarPlugin.StartingGold.Value > 0f)
            {
                foreach (var master in masters)
                {
                    // Starting gold is written only when the player has no entry yet, and the
                    // stage bonus below adds on top. With StartingGold 200 and GoldPerStage 50,
                    // the first stage gives 250. The float setting is rounded, so 150.6 gives 151.
                    if (!Gold.ContainsKey(Key(master))) Gold[Key(master)] = Mathf.RoundToInt(MultiBazarPlugin.StartingGold.Value);
                }
            }

            if (MultiBazarPlugin.GoldPerStage.Value > 0)
            {
                foreach (var master in masters) AddGold(master, MultiBazarPlugin.GoldPerStage.Value, false);
            }

            // Iterates a copy of Drones. Owners no longer among the live masters get nothing.
            foreach (var drone in new List<KeyValuePair<int, int>>(Drones))
            {
                var owner = FindMasterByKey(drone.Key);
                if (owner == null) continue;
                AddGold(owner, drone.Value * MultiBazarPlugin.DroneInterval.Value, false);
            }

            BazarLog.Inform("Базар: стадия начата, золото начислено.");
        }

        public static List<CharacterMaster> PlayerMasters()
        {
            var result = new List<CharacterMaster>();
            foreach (var master in CharacterMaster.readOnlyInstancesList)
            {
                if (master && master.playerCharacterMasterController != null) result.Add(master);
            }
            return result;
        }

        private static CharacterMaster FindMasterByKey(int key)
        {
            foreach (var master in CharacterMaster.readOnlyInstancesList) if (master && Key(master) == key) return master;
            return null;
        }

        /// <summary>
        /// Uses the nonzero network id, or the Unity instance id when there is no identity or no id
        /// assigned yet. A master's key therefore changes once its netId is assigned. The uint is
        /// cast unchecked, so values above int.MaxValue wrap to negative keys.
        /// </summary>
        public static int Key(CharacterMaster master)
        {
            if (!master) return 0;
            var identity = master.GetComponent<NetworkIdentity>();
            if (identity != null && identity.netId.Value != 0u) return (int)identity.netId.Value;
            return master.GetInstanceID();
        }
    }
}
