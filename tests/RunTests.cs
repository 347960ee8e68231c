/*
 * Checks what loading the plug-in and starting a run do. Host's static constructor loads the
 * plug-in once per process, so each test's first StartRun triggers that load. The checks cover the
 * settings' bound defaults and one Harmony postfix on each patched method, owned by the plug-in's
 * id. A run start clears gold and drones while the shop catalog from the first build stays. The
 * catalog binds items and equipment by name, else through a fallback tier.
 */
using System.Linq;
using HarmonyLib;
using RoR2;
using Xunit;

namespace MultiBazar.Tests
{
    public class RunTests
    {
        [Fact]
        public void LoadBindsTheSettingsAndAppliesBothPatches()
        {
            // Touching Host here runs its static constructor if no other test has, so the settings
            // below are already bound by Awake.
            Host.StartRun();

            Assert.Equal(10, MultiBazarPlugin.GoldPerKill.Value);
            Assert.Equal(200f, MultiBazarPlugin.StartingGold.Value);
            Assert.Equal(50, MultiBazarPlugin.GoldPerStage.Value);
            Assert.True(MultiBazarPlugin.DroneInterval.Value > 0);
            Assert.True(MultiBazarPlugin.RemovePrinters.Value);
            Assert.True(MultiBazarPlugin.EnableDrones.Value);
            var start = AccessTools.Method(typeof(CharacterBody), "Start");
            var death = AccessTools.Method(typeof(GlobalEventManager), "HandleCharacterDeath");
            // Single fails on zero patches and on more than one, so this also shows that the
            // patches were applied only once.
            Assert.Equal(MultiBazarPlugin.PluginGuid, Harmony.GetPatchInfo(start).Postfixes.Single().owner);
            Assert.Equal(MultiBazarPlugin.PluginGuid, Harmony.GetPatchInfo(death).Postfixes.Single().owner);
        }

        [Fact]
        public void RunStartClearsGoldAndDronesAndBuildsTheCatalog()
        {
            Host.StartRun();
            BazarState.AddGold(Host.Player, 70);
            BazarState.Drones[BazarState.Key(Host.Player)] = 2;

            // The second run start calls ResetRun through the handler added in Awake.
            Host.StartRun();

            Assert.Equal(0, BazarState.GetGold(Host.Player));
            Assert.Empty(BazarState.Drones);
            Assert.Same(Host.Syringe, BazarContent.Entries["BZ_NEEDLE"].Item);
            Assert.Equal(9, BazarContent.Recipes.Count);
            // Read from FirstRunLog because the catalog is built only at the first run start, so
            // later starts log no summary.
            Assert.Contains("Базар: 19 позиций доступно, 4 недоступно (BZ_HEXCURSE, BZ_HEXELOCK, BZ_VOID, BZ_VOIDEDGE).", Host.FirstRunLog);
        }

        [Fact]
        public void CatalogBindsByNameElseToTheFallbackTierAndListsCheapestFirst()
        {
            Host.StartRun();
            var entries = BazarContent.Entries;

            Assert.Equal("Медицинский шприц, ускоряет атаку.", entries["BZ_NEEDLE"].Description);
            // Rare falls back to Tier2, Scrap to Tier1 and Holy to Boss, skipping scrap items.
            Assert.Same(Host.Feather, entries["BZ_BEACON"].Item);
            // Clover is absent, so the Tier2 fallback skips RegeneratingScrap, which is scrap, and
            // takes Feather.
            Assert.Equal("Больше удачи на дропе. (заменено: Clover нет)", entries["BZ_BEACON"].Description);
            // The Tier1 fallback likewise skips ScrapWhite and lands on Syringe.
            Assert.Same(Host.Syringe, entries["BZ_SCRAP_RARE"].Item);
            Assert.Same(Host.Knurl, entries["BZ_HOLY"].Item);
            // BZ_ names get no substitute, though the catalog holds a void item.
            Assert.False(entries["BZ_VOID"].Available);
            Assert.Null(entries["BZ_VOID"].Item);
            Assert.Equal("в сборке нет предмета BZ_VOID_CORE", entries["BZ_VOID"].MissingNote);
            Assert.Null(entries["BZ_NEEDLE"].MissingNote);

            Assert.Same(Host.BackupMagazine, entries["BZ_BACKUP"].Equipment);
            Assert.Same(Host.Meteor, entries["BZ_MASK"].Equipment);
            Assert.Equal("Создаёт двойника. (заменено)", entries["BZ_MASK"].Description);

            // The Common tier comes back sorted by price, rising by 10 from 100.
            Assert.Equal(new[] { 100, 110, 120, 130, 140, 150 }, BazarContent.Get(BazarTier.Common).Select(e => e.Price));
        }
    }
}
