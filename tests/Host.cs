/*
 * The host's part that the tests share, made once a process as the shop catalog is: the game's
 * items and equipment, a drone master and a player, then the plug-in loaded as the loader does
 * and a first run started, whose log FirstRunLog keeps.
 */
using System;
using System.IO;
using RoR2;
using UnityEngine;

namespace MultiBazar.Tests
{
    internal static class Host
    {
        public static readonly ItemDef Syringe = Item("Syringe", ItemTier.Tier1);
        public static readonly ItemDef Feather = Item("Feather", ItemTier.Tier2);
        public static readonly ItemDef Knurl = Item("Knurl", ItemTier.Boss);
        public static readonly EquipmentDef BackupMagazine = new EquipmentDef { name = "BackupMagazine" };
        public static readonly EquipmentDef Meteor = new EquipmentDef { name = "Meteor", isLunar = true };
        public static readonly CharacterMaster Player;
        public static readonly string FirstRunLog;

        static Host()
        {
            // Scrap items come first in their tiers, so a substitute has to skip them.
            ItemCatalog.SetItemDefs(new[]
            {
                Item("ScrapWhite", ItemTier.Tier1, ItemTag.Scrap), Syringe, Item("RegeneratingScrap", ItemTier.Tier2, ItemTag.Scrap),
                Feather, Item("LunarDagger", ItemTier.Lunar), Knurl, Item("TreasureCacheVoid", ItemTier.VoidTier1)
            });
            EquipmentCatalog.SetEquipmentDefs(new[] { new EquipmentDef { name = "Fruit" }, BackupMagazine, Meteor, new EquipmentDef { name = "Tonic", isLunar = true } });
            new GameObject("Drone1Master").AddComponent<CharacterMaster>().bodyPrefab = Body(null).gameObject;
            Player = Master(true);

            new GameObject("BepInEx").AddComponent<MultiBazarPlugin>();
            FirstRunLog = Logged(() => StartRun());
        }

        public static Run StartRun()
        {
            var run = new GameObject("Run").AddComponent<Run>();
            run.Start();
            return run;
        }

        /// <summary>
        /// A new stage loads and the player's body starts in it.
        /// </summary>
        public static void NextStage()
        {
            Stage.instance = new GameObject("Stage").AddComponent<Stage>();
            Body(Player).Start();
        }

        public static CharacterMaster Master(bool player)
        {
            var master = new GameObject("Master").AddComponent<CharacterMaster>();
            if (player) master.gameObject.AddComponent<PlayerCharacterMasterController>();
            return master;
        }

        public static CharacterBody Body(CharacterMaster master)
        {
            var body = new GameObject("Body").AddComponent<CharacterBody>();
            body.master = master;
            return body;
        }

        /// <summary>
        /// Runs the action and returns what the mod logged meanwhile.
        /// </summary>
        public static string Logged(Action action)
        {
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        private static ItemDef Item(string name, ItemTier tier, params ItemTag[] tags)
        {
            return new ItemDef { name = name, tier = tier, tags = tags };
        }
    }
}
