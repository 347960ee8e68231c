/*
 * Builds the shop catalog once. Each entry is bound to a game item or equipment definition found
 * by its internal name. If that name is absent, the entry falls back to another definition of a
 * comparable tier. Recipes are registered as lists of entry keys and counts. Initialize reads the
 * game's item and equipment catalogs, so the outcome depends on what those hold at the time of the
 * call. Other classes read the shared Entries and Recipes collections, and TierLabel, TierColor
 * and Get turn a tier into a display label, a color or a price-sorted list.
 */
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace MultiBazar
{
    /// <summary>
    /// Shop grouping of an entry. FallbackTier maps it to a game item tier for substitutes, and
    /// TierLabel and TierColor map it to display values.
    /// </summary>
    public enum BazarTier
    {
        Common,
        Rare,
        Scrap,
        Lunar,
        Boss,
        Void,
        Holy,
        Hex,
        Equipment
    }

    /// <summary>
    /// One shop position. Item is set for item entries and Equipment for equipment entries.
    /// Available says whether that binding succeeded, and MissingNote is filled only when it did
    /// not.
    /// </summary>
    public class BazarEntry
    {
        public string Key;
        public string Name;
        public string Description;
        public BazarTier Tier;
        /// <summary>
        /// Gold cost. Holy and Void entries are priced 0 and are the results of recipes registered
        /// in AddRecipes.
        /// </summary>
        public int Price;
        public bool IsEquipment;

        public ItemDef Item;
        public EquipmentDef Equipment;
        public bool Available;
        public string MissingNote;
    }

    /// <summary>
    /// Crafting rule in which each ingredient pairs an entry key with a count. ResultCount defaults
    /// to 1, and none of the registered recipes changes it.
    /// </summary>
    public class BazarRecipe
    {
        public string ResultKey;
        public (string, int)[] Ingredients;
        public int ResultCount = 1;
    }

    static class BazarContent
    {
        /// <summary>
        /// Keyed by entry key, so adding the same key twice replaces the earlier entry.
        /// </summary>
        public static readonly Dictionary<string, BazarEntry> Entries = new Dictionary<string, BazarEntry>();
        public static readonly List<BazarRecipe> Recipes = new List<BazarRecipe>();

        /// <summary>
        /// Lets Initialize run its body only once per process, so repeated calls never append
        /// duplicate recipes.
        /// </summary>
        private static bool _initialized;

        public static void Initialize()
        {
            if (_initialized) return;
            _initialized = true;

            // The last argument is the game's internal item name. Lookup names starting with BZ_
            // never get a tier substitute in AddItem.
            AddItem("BZ_SCRAP_3D", "3D-мусор", "Осколок 3D-принтера. Базовый материал для крафта на базаре.", BazarTier.Scrap, 15, "ScrapWhite");
            AddItem("BZ_SCRAP_RARE", "Плотный 3D-мусор", "Спрессованный блок 3D-принтера. Для редких крафтов.", BazarTier.Scrap, 40, "ScrapGreen");
            AddItem("BZ_NEEDLE", "Шприц", "Медицинский шприц, ускоряет атаку.", BazarTier.Common, 100, "Syringe");
            AddItem("BZ_ARMOR", "Титановая пластина", "Броня на грудь.", BazarTier.Common, 120, "Bear");
            AddItem("BZ_GLOVES", "Армейские рукавицы", "Удары продолжаются огнём.", BazarTier.Common, 130, "FireRing");
            AddItem("BZ_AMMO", "Боеприпасы", "Кассета с патронами.", BazarTier.Common, 140, "AmmoBox");
            AddItem("BZ_BOOTS", "Беговые покрышки", "Скорость передвижения.", BazarTier.Common, 150, "Hoof");
            AddItem("BZ_ELIXIR", "Эликсир жизни", "Лечение за убийство.", BazarTier.Common, 110, "HealOnKill");
            AddItem("BZ_RELIC", "Реликвия предка", "Замедляет перезарядку и ускоряет атаку.", BazarTier.Rare, 220, "Berzerker");
            AddItem("BZ_BEACON", "Маяк охоты", "Больше удачи на дропе.", BazarTier.Rare, 260, "Clover");
            AddItem("BZ_ATLAS", "Атлас боли", "Добавляет заряды на цель.", BazarTier.Rare, 250, "DeathMark");
            AddItem("BZ_STAR", "Лунная звезда", "Осколок лунной породы. Несёт на себе проклятье.", BazarTier.Lunar, 260, "LunarTrinket");
            AddItem("BZ_MOONBLADE", "Лунный клинок", "Двойной удар, меньше здоровья.", BazarTier.Lunar, 300, "LunarDagger");
            AddItem("BZ_BOSSHEART", "Сердце титана", "Остаток от босса. Бьёт сильнее, чем выглядит.", BazarTier.Boss, 400, "BossDamageBonus");
            AddItem("BZ_QUEEN", "Хитин королевы", "Панцирь с босса, снижает входящий урон.", BazarTier.Boss, 420, "ArmorPlate");
            AddItem("BZ_HOLY", "Освящённая сфера", "Свет, выкованный из проклятья. Даёт щит при уроне.", BazarTier.Holy, 0, "PersonalShield");
            AddItem("BZ_HALO", "Нимб святого", "Тёплый ореол, лечит при ударе.", BazarTier.Holy, 0, "Infusion");
            AddItem("BZ_HEXCURSE", "Печать проклятья", "Испорченный знак, слегка ломает удачу.", BazarTier.Hex, 180, "BZ_HEX_CURSE");
            AddItem("BZ_HEXELOCK", "Печать морока", "Туманный знак, даёт щит после урона.", BazarTier.Hex, 200, "BZ_HEX_MIrage");
            AddItem("BZ_VOID", "Пустотная жидкость", "Слизь из пустоты. Понижает макс. здоровье, но даёт мощь.", BazarTier.Void, 0, "BZ_VOID_CORE");
            AddItem("BZ_VOIDEDGE", "Клинок пустоты", "Грань пустоты, повышает урон.", BazarTier.Void, 0, "BZ_VOID_EDGE");

            // Equipment entries go into the same Entries map under the Equipment tier.
            AddEquipment("BZ_BACKUP", "Резервная батарея", "Вызывает вспомогательный отряд.", 360, "BackupMagazine");
            AddEquipment("BZ_MASK", "Маска обмана", "Создаёт двойника.", 380, "BlastShower");

            AddRecipes();
            // Runs last so it counts every item and equipment entry added above.
            LogSummary();
        }

        private static void LogSummary()
        {
            int avail = 0, missing = 0;
            foreach (var entry in Entries.Values) { if (entry.Available) avail++; else missing++; }
            // Keys of entries that got neither a direct match nor a substitute.
            var missingNames = Entries.Values.Where(e => !e.Available).Select(e => e.Key);
            MultiBazarPlugin.Log.LogInfo("Базар: " + avail + " позиций доступно, " + missing + " недоступно (" + string.Join(", ", missingNames) + "). Если предмет есть в других DLC — будет подставлен первый из того же яруса.");
        }

        public static bool HasVanilla(ItemTier tier)
        {
            // True when the catalog holds at least one non-scrap item of the tier.
            return FindAnyOfTier(tier) != null;
        }

        /// <summary>
        /// Returns the first non-null, non-scrap item of the tier in catalog order, or null. For a
        /// given catalog, the same tier always yields the same item.
        /// </summary>
        private static ItemDef FindAnyOfTier(ItemTier tier)
        {
            foreach (var item in ItemCatalog.allItemDefs)
            {
                if (item == null) continue;
                if (item.tier != tier) continue;
                if (item.ContainsTag(ItemTag.Scrap)) continue;
                return item;
            }
            return null;
        }

        private static void AddItem(string key, string name, string desc, BazarTier tier, int price, string vanillaName)
        {
            var entry = new BazarEntry
            {
                Key = key,
                Name = name,
                Description = desc ?? "",
                Tier = tier,
                Price = price
            };

            // A direct match by internal name wins, and the substitute path runs only when it
            // fails.
            var def = FindItem(vanillaName);
            if (def != null)
            {
                entry.Item = def;
                entry.Available = true;
            }
            else if (!vanillaName.StartsWith("BZ_"))
            {
                // Names starting with BZ_ skip this and stay unavailable unless the catalog holds
                // that exact name. Otherwise, a Rare entry whose item is absent gets the first
                // non-scrap Tier2 item, and its description gains a note naming the missing item.
                var fallbackTier = FallbackTier(tier);
                var alt = FindAnyOfTier(fallbackTier);
                if (alt != null)
                {
                    entry.Item = alt;
                    entry.Available = true;
                    entry.Description = (string.IsNullOrEmpty(desc) ? "" : desc + " ") + "(заменено: " + vanillaName + " нет)";
                }
            }

            // Available is still false here only when neither the name nor a substitute was found.
            if (!entry.Available) entry.MissingNote = "в сборке нет предмета " + vanillaName;
            Entries[key] = entry;
        }

        /// <summary>
        /// Game tier used for substitutes. Holy maps to Boss and Void to VoidTier1, while Common,
        /// Hex and Equipment take the default Tier1.
        /// </summary>
        private static ItemTier FallbackTier(BazarTier tier)
        {
            switch (tier)
            {
                case BazarTier.Rare: return ItemTier.Tier2;
                case BazarTier.Lunar: return ItemTier.Lunar;
                case BazarTier.Boss: return ItemTier.Boss;
                case BazarTier.Scrap: return ItemTier.Tier1;
                case BazarTier.Holy: return ItemTier.Boss;
                case BazarTier.Void: return ItemTier.VoidTier1;
                default: return ItemTier.Tier1;
            }
        }

        /// <summary>
        /// Same flow as AddItem, but the substitute is the first lunar equipment in index order. It
        /// applies to any unmatched name, including an empty one.
        /// </summary>
        private static void AddEquipment(string key, string name, string desc, int price, string vanillaName)
        {
            var entry = new BazarEntry
            {
                Key = key,
                Name = name,
                Description = desc,
                Tier = BazarTier.Equipment,
                Price = price,
                IsEquipment = true
            };

            var def = FindEquipment(vanillaName);
            if (def != null)
            {
                entry.Equipment = def;
                entry.Available = true;
            }
            else
            {
                var alt = AllEquipment().FirstOrDefault(x => x.isLunar);
                if (alt != null) { entry.Equipment = alt; entry.Available = true; entry.Description += " (заменено)"; }
                else entry.MissingNote = "в сборке нет снаряжения " + vanillaName;
            }
            Entries[key] = entry;
        }

        /// <summary>
        /// Walks every index the catalog holds and yields only the definitions the catalog
        /// returns as non-null.
        /// </summary>
        private static IEnumerable<EquipmentDef> AllEquipment()
        {
            for (var idx = (EquipmentIndex)0; (int)idx < EquipmentCatalog.equipmentCount; idx++)
            {
                var def = EquipmentCatalog.GetEquipmentDef(idx);
                if (def != null) yield return def;
            }
        }

        /// <summary>
        /// Each recipe names its result and ingredients by entry key. Results can feed later
        /// recipes, as in BZ_HEXCURSE to BZ_HEXELOCK to BZ_HALO.
        /// </summary>
        private static void AddRecipes()
        {
            Recipes.Add(new BazarRecipe { ResultKey = "BZ_SCRAP_3D", Ingredients = new[] { ("BZ_SCRAP_3D", 1) } });
            Recipes.Add(new BazarRecipe { ResultKey = "BZ_SCRAP_RARE", Ingredients = new[] { ("BZ_SCRAP_3D", 3) } });
            Recipes.Add(new BazarRecipe { ResultKey = "BZ_HEXCURSE", Ingredients = new[] { ("BZ_SCRAP_3D", 3) } });
            Recipes.Add(new BazarRecipe { ResultKey = "BZ_HEXELOCK", Ingredients = new[] { ("BZ_HEXCURSE", 1), ("BZ_SCRAP_3D", 2) } });
            Recipes.Add(new BazarRecipe { ResultKey = "BZ_HOLY", Ingredients = new[] { ("BZ_HEXCURSE", 1), ("BZ_SCRAP_RARE", 1) } });
            Recipes.Add(new BazarRecipe { ResultKey = "BZ_HALO", Ingredients = new[] { ("BZ_HEXELOCK", 1), ("BZ_SCRAP_RARE", 2) } });
            Recipes.Add(new BazarRecipe { ResultKey = "BZ_VOID", Ingredients = new[] { ("BZ_SCRAP_3D", 2), ("BZ_STAR", 1) } });
            Recipes.Add(new BazarRecipe { ResultKey = "BZ_VOIDEDGE", Ingredients = new[] { ("BZ_NEEDLE", 1), ("BZ_STAR", 1) } });
            Recipes.Add(new BazarRecipe { ResultKey = "BZ_GLOVES", Ingredients = new[] { ("BZ_BOOTS", 1), ("BZ_SCRAP_3D", 2) } });
        }

        /// <summary>
        /// Resolves an internal item name through the catalog. Empty names and ItemIndex.None both
        /// give null.
        /// </summary>
        public static ItemDef FindItem(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var idx = ItemCatalog.FindItemIndex(name);
            return idx == ItemIndex.None ? null : ItemCatalog.GetItemDef(idx);
        }

        /// <summary>
        /// Linear scan comparing each definition's name exactly and case-sensitively; the first
        /// match wins.
        /// </summary>
        public static EquipmentDef FindEquipment(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (var e in AllEquipment()) if (e.name == name) return e;
            return null;
        }

        /// <summary>
        /// Display label per tier. A value outside the listed cases returns the enum name.
        /// </summary>
        public static string TierLabel(BazarEntry e)
        {
            switch (e.Tier)
            {
                case BazarTier.Common: return "обычный";
                case BazarTier.Rare: return "редкий";
                case BazarTier.Scrap: return "3D-мусор";
                case BazarTier.Lunar: return "лунный";
                case BazarTier.Boss: return "босс";
                case BazarTier.Void: return "пустотный";
                case BazarTier.Holy: return "святой";
                case BazarTier.Hex: return "проклятье";
                case BazarTier.Equipment: return "снаряжение";
                default: return e.Tier.ToString();
            }
        }

        /// <summary>
        /// Gives RGB only; Unity's three-argument Color constructor sets alpha to 1.
        /// </summary>
        public static Color TierColor(BazarTier tier)
        {
            switch (tier)
            {
                case BazarTier.Common: return new Color(0.85f, 0.85f, 0.88f);
                case BazarTier.Rare: return new Color(0.35f, 0.75f, 1.0f);
                case BazarTier.Scrap: return new Color(0.65f, 0.75f, 0.55f);
                case BazarTier.Lunar: return new Color(0.55f, 0.85f, 1.0f);
                case BazarTier.Boss: return new Color(1.0f, 0.85f, 0.25f);
                case BazarTier.Void: return new Color(0.75f, 0.35f, 1.0f);
                case BazarTier.Holy: return new Color(1.0f, 0.95f, 0.6f);
                case BazarTier.Hex: return new Color(1.0f, 0.35f, 0.45f);
                case BazarTier.Equipment: return new Color(0.4f, 1.0f, 0.5f);
                default: return Color.white;
            }
        }

        /// <summary>
        /// Returns entries of one tier, cheapest first, as a new list, so callers may change it
        /// without touching Entries.
        /// </summary>
        public static List<BazarEntry> Get(BazarTier tier)
        {
            return Entries.Values.Where(e => e.Tier == tier).OrderBy(e => e.Price).ToList();
        }
    }
}
