/*
 * Plain stand-in of the game's API (namespace RoR2), which can't run here: only the members that
 * src/, the example and the tests call. The host fills the catalogs and starts the bodies and the
 * run as the game would.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2
{
    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags
        {
            Masterless = 1
        }

        public CharacterMaster master;
        public BodyFlags bodyFlags;
        public bool isBoss;

        // Patched by the mod, so it must not be inlined.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
        }
    }

    public class CharacterMaster : MonoBehaviour
    {
        private static readonly List<CharacterMaster> InstancesList = new List<CharacterMaster>();

        public static readonly ReadOnlyCollection<CharacterMaster> readOnlyInstancesList = InstancesList.AsReadOnly();

        public CharacterMaster()
        {
            InstancesList.Add(this);
        }

        public GameObject bodyPrefab;

        public PlayerCharacterMasterController playerCharacterMasterController => GetComponent<PlayerCharacterMasterController>();

        /// <summary>
        /// Makes a body from bodyPrefab, driven by this master. There is no scene to place it in.
        /// </summary>
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            var body = UnityEngine.Object.Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
            body.master = this;
            return body;
        }
    }

    public class PlayerCharacterMasterController : MonoBehaviour
    {
    }

    public class DamageReport
    {
        public CharacterBody victimBody;
        public CharacterBody attackerBody;
        public CharacterMaster attackerMaster;
    }

    public static class GlobalEventManager
    {
        // Patched by the mod, so it must not be inlined.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HandleCharacterDeath(DamageReport damageReport)
        {
        }
    }

    public enum ItemIndex
    {
        None = -1
    }

    public enum ItemTier
    {
        Tier1,
        Tier2,
        Lunar,
        Boss,
        VoidTier1
    }

    public enum ItemTag
    {
        Scrap
    }

    public class ItemDef : UnityEngine.Object
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public ItemTier tier;
        public ItemTag[] tags = new ItemTag[0];

        public bool ContainsTag(ItemTag tag) => Array.IndexOf(tags, tag) >= 0;
    }

    public static class ItemCatalog
    {
        public static ItemDef[] allItemDefs { get; private set; } = new ItemDef[0];

        /// <summary>
        /// Takes the game's item definitions, numbering them in order.
        /// </summary>
        public static void SetItemDefs(ItemDef[] defs)
        {
            for (int i = 0; i < defs.Length; i++) defs[i].itemIndex = (ItemIndex)i;
            allItemDefs = defs;
        }

        public static ItemIndex FindItemIndex(string name)
        {
            foreach (var def in allItemDefs) if (def.name == name) return def.itemIndex;
            return ItemIndex.None;
        }

        public static ItemDef GetItemDef(ItemIndex index) => index >= 0 && (int)index < allItemDefs.Length ? allItemDefs[(int)index] : null;
    }

    /// <summary>
    /// Only None is declared; the catalog numbers the definitions it is given from 0.
    /// </summary>
    public enum EquipmentIndex
    {
        None = -1
    }

    public class EquipmentDef : UnityEngine.Object
    {
        public bool isLunar;
    }

    public static class EquipmentCatalog
    {
        private static EquipmentDef[] _defs = new EquipmentDef[0];

        public static int equipmentCount => _defs.Length;

        public static void SetEquipmentDefs(EquipmentDef[] defs) => _defs = defs;

        public static EquipmentDef GetEquipmentDef(EquipmentIndex index) => index >= 0 && (int)index < _defs.Length ? _defs[(int)index] : null;
    }

    public class SpawnCard : UnityEngine.Object
    {
    }

    public class DirectorCard
    {
        public SpawnCard spawnCard;
        public int selectionWeight;
    }

    public class DirectorCardCategorySelection
    {
        public struct Category
        {
            public DirectorCard[] cards;
        }

        public Category[] categories;
    }

    public class ClassicStageInfo : MonoBehaviour
    {
        public DirectorCardCategorySelection interactableCategories;
    }

    public class Stage : MonoBehaviour
    {
        public static Stage instance;
    }

    public class Run : MonoBehaviour
    {
        public static Run instance;

        public static event Action<Run> onRunStartGlobal;

        public int stageClearCount;

        /// <summary>
        /// The host starts the run: it becomes the current one and the run-start event is raised.
        /// </summary>
        public void Start()
        {
            instance = this;
            onRunStartGlobal?.Invoke(this);
        }
    }
}
