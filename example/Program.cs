/*
 * Does the host's part with the stand-in game and loader of stubs/: it makes the game's data,
 * loads the plug-in as the loader does, starts a run and a player's body, kills a monster and a
 * boss, and prints the player's gold.
 */
using System;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MultiBazar.Example
{
    public static class Program
    {
        public static void Main()
        {
            // SetItemDefs numbers these items 0 to 4 in this order; ScrapWhite is the only one
            // tagged as scrap.
            ItemCatalog.SetItemDefs(new[]
            {
                new ItemDef { name = "ScrapWhite", tier = ItemTier.Tier1, tags = new[] { ItemTag.Scrap } },
                new ItemDef { name = "Syringe", tier = ItemTier.Tier1 },
                new ItemDef { name = "Clover", tier = ItemTier.Tier2 },
                new ItemDef { name = "LunarDagger", tier = ItemTier.Lunar },
                new ItemDef { name = "ArmorPlate", tier = ItemTier.Boss }
            });
            EquipmentCatalog.SetEquipmentDefs(new[]
            {
                new EquipmentDef { name = "BackupMagazine" },
                new EquipmentDef { name = "Meteor", isLunar = true }
            });

            // The interactable pool holds a chest card of weight 24 and a duplicator card of
            // weight 8, so printer removal at stage start has a card to zero.
            var stageInfo = new GameObject("StageInfo").AddComponent<ClassicStageInfo>();
            stageInfo.interactableCategories = new DirectorCardCategorySelection
            {
                categories = new[]
                {
                    new DirectorCardCategorySelection.Category { cards = new[] { Card("iscChest1", 24), Card("iscDuplicator", 8) } },
                    new DirectorCardCategorySelection.Category { cards = new[] { Card("iscShrineChance", 4) } }
                }
            };
            Stage.instance = new GameObject("Stage").AddComponent<Stage>();
            // SpawnBody clones bodyPrefab and reads its CharacterBody, so the prefab needs that
            // component.
            var droneMaster = new GameObject("Drone1Master").AddComponent<CharacterMaster>();
            droneMaster.bodyPrefab = new GameObject("Drone1Body");
            droneMaster.bodyPrefab.AddComponent<CharacterBody>();

            var player = new GameObject("PlayerMaster").AddComponent<CharacterMaster>();
            player.gameObject.AddComponent<PlayerCharacterMasterController>();

            // Adding the plug-in calls its Awake, which subscribes to the run-start event. It must
            // come before Run.Start, or the handler that builds the catalog misses this run.
            new GameObject("BepInEx").AddComponent<MultiBazarPlugin>();
            new GameObject("Run").AddComponent<Run>().Start();
            // Set after the run starts and before the body start and the kills, which pay gold and
            // change the world only on the server.
            NetworkServer.active = true;

            var playerBody = new GameObject("PlayerBody").AddComponent<CharacterBody>();
            playerBody.master = player;
            // As StageTests shows, the first player body to start in a stage pays StartingGold 200
            // plus GoldPerStage 50, 250 in all.
            playerBody.Start();

            var monster = new GameObject("LemurianBody").AddComponent<CharacterBody>();
            // The victim has no master and no boss flag, so the player gets GoldPerKill, 10.
            GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = monster, attackerBody = playerBody });
            var boss = new GameObject("TitanBody").AddComponent<CharacterBody>();
            // A boss pays five times, 50, only when its body has a master.
            boss.master = new GameObject("TitanMaster").AddComponent<CharacterMaster>();
            boss.isBoss = true;
            GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = boss, attackerBody = playerBody });

            Console.WriteLine("Золото игрока: " + BazarState.GetGold(player));
        }

        private static DirectorCard Card(string name, int weight)
        {
            return new DirectorCard { spawnCard = new SpawnCard { name = name }, selectionWeight = weight };
        }
    }
}
