/*
 * The plug-in class that the BepInEx loader calls. Awake keeps the loader's log and binds the
 * settings that the other classes read, applies this assembly's Harmony patches and, at each run
 * start, clears the run's gold and builds the shop catalog.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using RoR2;

namespace MultiBazar
{
    [BepInPlugin(PluginGuid, "MultiBazar", "1.0.0")]
    public class MultiBazarPlugin : BaseUnityPlugin
    {
        public const string PluginGuid = "multibazar";

        public static ManualLogSource Log;
        public static ConfigEntry<int> GoldPerKill;
        public static ConfigEntry<float> StartingGold;
        public static ConfigEntry<int> GoldPerStage;
        public static ConfigEntry<int> DroneInterval;
        public static ConfigEntry<bool> RemovePrinters;
        public static ConfigEntry<bool> EnableDrones;

        private void Awake()
        {
            Log = Logger;
            GoldPerKill = Config.Bind("Золото", "GoldPerKill", 10, "Золото за убийство; босс даёт в 5 раз больше.");
            StartingGold = Config.Bind("Золото", "StartingGold", 200f, "Золото игрока на первой стадии забега.");
            GoldPerStage = Config.Bind("Золото", "GoldPerStage", 50, "Золото в начале каждой стадии.");
            DroneInterval = Config.Bind("Золото", "DroneInterval", 25, "Золото в начале стадии за каждого дрона игрока.");
            RemovePrinters = Config.Bind("Мир", "RemovePrinters", true, "Убирать 3D-принтеры из пула сундуков.");
            EnableDrones = Config.Bind("Мир", "EnableDrones", true, "Создавать дронов базара на каждой стадии.");

            new Harmony(PluginGuid).PatchAll(typeof(MultiBazarPlugin).Assembly);
            // By the run start the game's catalogs are filled; Initialize builds the shop only once.
            Run.onRunStartGlobal += run =>
            {
                BazarState.ResetRun();
                BazarContent.Initialize();
            };
        }
    }
}
