/*
 * Drives the stage start through CharacterBody.Start. Host.NextStage sets a new Stage.instance and
 * then starts the player's body in it. The gold tests check the starting and per-stage gold, drone
 * payouts, and that only player bodies start a stage. The server tests check printer removal in
 * every live ClassicStageInfo and drone spawning, each under its own setting. Drones are counted
 * through Resources.FindObjectsOfTypeAll. In the stub that lists every object ever made, so a test
 * compares counts before and after a stage start rather than absolute numbers.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace MultiBazar.Tests
{
    public class StageTests
    {
        [Fact]
        public void PlayerBodyStartPaysStartingGoldThenTheStageBonus()
        {
            // Off the server, only the gold side of the stage start runs.
            NetworkServer.active = false;
            Host.StartRun();
            // Only Host.Player's body starts below, yet this second player is paid too, so the
            // stage setup pays every player master.
            var otherPlayer = Host.Master(true);

            Host.NextStage();
            // First stage: StartingGold 200 + GoldPerStage 50 = 250.
            Assert.Equal(250, BazarState.GetGold(Host.Player));
            Assert.Equal(250, BazarState.GetGold(otherPlayer));
            // A body that respawns in the same stage starts no second setup.
            Host.Body(Host.Player).Start();
            Assert.Equal(250, BazarState.GetGold(Host.Player));
            // A later stage adds only GoldPerStage: 250 + 50 = 300.
            Host.NextStage();
            Assert.Equal(300, BazarState.GetGold(Host.Player));
        }

        [Fact]
        public void DronesPayLiveOwnersAndOnlyPlayerBodiesStartTheStage()
        {
            NetworkServer.active = false;
            Host.StartRun();
            var owner = Host.Master(false);
            BazarState.Drones[BazarState.Key(owner)] = 2;
            // A drone count under a key that belongs to no live master, which must not be paid.
            BazarState.Drones[-1] = 5;

            // A non-player body's start triggers no stage setup, so nobody is paid.
            Host.Body(Host.Master(false)).Start();
            Assert.Empty(BazarState.Gold);

            Host.NextStage();
            // The owner is not a player, so it gets only the drone pay: 2 × 25 = 50 at the default
            // DroneInterval.
            Assert.Equal(2 * MultiBazarPlugin.DroneInterval.Value, BazarState.GetGold(owner));
            Assert.DoesNotContain(-1, BazarState.Gold.Keys);
        }

        [Fact]
        public void ServerStageStartRemovesPrintersEverywhereAndSpawnsDrones()
        {
            NetworkServer.active = true;
            // With stageClearCount at 5, this stage spawns three drones.
            Host.StartRun().stageClearCount = 5;
            var first = StageInfo("iscDuplicator", "iscChest1");
            // Names in any letter case and in another stage info are still removed.
            var second = StageInfo("iscduplicatorlarge", "isc3DPrinterMili", "MegaPRINTER");
            int drones = Drones();

            var log = Host.Logged(() => Host.NextStage());

            // Only the duplicator drops to weight 0; the chest keeps its 24.
            Assert.Equal(new[] { 0, 24 }, first.Select(c => c.selectionWeight));
            Assert.All(second, c => Assert.Equal(0, c.selectionWeight));
            Assert.Contains("3D-принтеры убраны из пула сундуков: ", log);
            Assert.Equal(drones + 3, Drones());
        }

        [Fact]
        public void WorldRulesKeepToTheirSettingsAndTheServer()
        {
            var run = Host.StartRun();
            var cards = StageInfo("iscDuplicator");
            int drones = Drones();
            try
            {
                // Off the server, neither printer removal nor drone spawning happens.
                NetworkServer.active = false;
                Host.NextStage();
                Assert.Equal(24, cards[0].selectionWeight);
                Assert.Equal(drones, Drones());

                NetworkServer.active = true;
                MultiBazarPlugin.RemovePrinters.Value = false;
                Host.NextStage();
                Assert.Equal(24, cards[0].selectionWeight);
                // At stageClearCount 0, one drone spawns.
                Assert.Equal(drones + 1, Drones());

                MultiBazarPlugin.RemovePrinters.Value = true;
                MultiBazarPlugin.EnableDrones.Value = false;
                // At stageClearCount 2, printers go but drones are off, so the count stays.
                run.stageClearCount = 2;
                Host.NextStage();
                Assert.Equal(0, cards[0].selectionWeight);
                Assert.Equal(drones + 1, Drones());

                MultiBazarPlugin.EnableDrones.Value = true;
                Host.NextStage();
                // With drones back on at stageClearCount 2, two drones spawn.
                Assert.Equal(drones + 3, Drones());
            }
            finally
            {
                MultiBazarPlugin.RemovePrinters.Value = true;
                MultiBazarPlugin.EnableDrones.Value = true;
            }
        }

        /// <summary>
        /// Puts each card in its own category at weight 24, so removal has to walk every category.
        /// </summary>
        private static DirectorCard[] StageInfo(params string[] names)
        {
            var cards = names.Select(n => new DirectorCard { spawnCard = new SpawnCard { name = n }, selectionWeight = 24 }).ToArray();
            var stage = new GameObject("StageInfo").AddComponent<ClassicStageInfo>();
            stage.interactableCategories = new DirectorCardCategorySelection
            {
                categories = cards.Select(c => new DirectorCardCategorySelection.Category { cards = new[] { c } }).ToArray()
            };
            return cards;
        }

        /// <summary>
        /// Drones that stand in the level: bodies driven by a bazar drone's master.
        /// </summary>
        private static int Drones()
        {
            // Bodies are matched by their master's object name "BazarDrone".
            return Resources.FindObjectsOfTypeAll<CharacterBody>().Count(b => b.master != null && b.master.gameObject.name == "BazarDrone");
        }
    }
}
