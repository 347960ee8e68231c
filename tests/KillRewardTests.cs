/*
 * Checks the kill reward by calling the patched HandleCharacterDeath directly with hand-built
 * damage reports. Each test first starts a new run, which clears all gold, and then reads the
 * player's balance. A player killer gets GoldPerKill, and five times that for a boss that has a
 * master or for a Masterless body. The report's attackerMaster is used when there is no attacker
 * body. Nothing is paid off the server, to a non-player killer, or at a setting of zero.
 */
using RoR2;
using UnityEngine.Networking;
using Xunit;

namespace MultiBazar.Tests
{
    public class KillRewardTests
    {
        [Fact]
        public void PlayerKillerGetsGoldPerKillAndFiveTimesForABoss()
        {
            // NetworkServer.active is static and keeps whatever an earlier test left, so each test
            // sets it before any death.
            NetworkServer.active = true;
            Host.StartRun();
            var killer = Host.Body(Host.Player);
            var boss = Host.Body(Host.Master(false));
            boss.isBoss = true;

            GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = Host.Body(null), attackerBody = killer });
            Assert.Equal(10, BazarState.GetGold(Host.Player));
            GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = boss, attackerBody = killer });
            // The boss has a master, so it pays 5 × 10 = 50 on top of the first kill's 10.
            Assert.Equal(60, BazarState.GetGold(Host.Player));
        }

        [Fact]
        public void BossNeedsAMasterAndMasterlessCountsAsBoss()
        {
            NetworkServer.active = true;
            Host.StartRun();
            var killer = Host.Body(Host.Player);
            var masterless = Host.Body(Host.Master(false));
            // The body is not flagged as a boss, yet the Masterless flag alone makes it pay 50.
            masterless.bodyFlags = CharacterBody.BodyFlags.Masterless;
            var bossWithoutMaster = Host.Body(null);
            bossWithoutMaster.isBoss = true;

            GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = masterless, attackerBody = killer });
            Assert.Equal(50, BazarState.GetGold(Host.Player));
            // isBoss without a master counts as a plain kill: 50 + 10 = 60.
            GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = bossWithoutMaster, attackerBody = killer });
            Assert.Equal(60, BazarState.GetGold(Host.Player));
        }

        [Fact]
        public void ReportsMasterStandsInForAGoneAttackerBody()
        {
            NetworkServer.active = true;
            Host.StartRun();

            // With no attacker body, the report's master is credited.
            GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = Host.Body(null), attackerMaster = Host.Player });
            Assert.Equal(10, BazarState.GetGold(Host.Player));
        }

        [Fact]
        public void NoGoldForANonPlayerKillerOnAClientOrAtZeroGoldPerKill()
        {
            Host.StartRun();
            var monster = Host.Master(false);
            try
            {
                NetworkServer.active = true;
                GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = Host.Body(null), attackerBody = Host.Body(monster) });
                NetworkServer.active = false;
                GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = Host.Body(null), attackerBody = Host.Body(Host.Player) });
                NetworkServer.active = true;
                // Settings are static and outlive this test, so the finally block puts back the
                // default of 10 for later tests.
                MultiBazarPlugin.GoldPerKill.Value = 0;
                GlobalEventManager.HandleCharacterDeath(new DamageReport { victimBody = Host.Body(null), attackerBody = Host.Body(Host.Player) });
            }
            finally
            {
                MultiBazarPlugin.GoldPerKill.Value = 10;
            }

            // Empty, not zero balances: none of the three kills created an entry for anyone.
            Assert.Empty(BazarState.Gold);
        }
    }
}
