/*
 * Checks BazarState's wallet on a fresh master. A negative AddGold stops the balance at zero.
 * TrySpend refuses an amount above the balance and leaves it unchanged, but takes an amount equal
 * to the balance.
 */
using RoR2;
using UnityEngine;
using Xunit;

// The mod keeps static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiBazar.Tests
{
    public class WalletTests
    {
        [Fact]
        public void AddGoldClampsAtZeroAndTrySpendNeedsTheWholeAmount()
        {
            var master = new GameObject("Master").AddComponent<CharacterMaster>();

            BazarState.AddGold(master, 30);
            // 30 − 50 clamps to 0 rather than going to −20.
            BazarState.AddGold(master, -50);
            Assert.Equal(0, BazarState.GetGold(master));

            BazarState.AddGold(master, 100);
            Assert.False(BazarState.TrySpend(master, 120));
            Assert.Equal(100, BazarState.GetGold(master));
            Assert.True(BazarState.TrySpend(master, 100));
            Assert.Equal(0, BazarState.GetGold(master));
        }
    }
}
