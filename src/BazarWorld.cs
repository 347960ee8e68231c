/*
 * Applies per-stage world changes on the server. It can zero the spawn weight of printer-like
 * interactables in every stage's category data, and it can spawn a few drone objects. Both parts
 * are switched by plugin settings and are invoked from the stage-start hook after gold is handed
 * out.
 */
using System;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MultiBazar
{
    public static class BazarWorld
    {
        public static void ApplyStageRules()
        {
            if (!NetworkServer.active) return;

            if (MultiBazarPlugin.RemovePrinters.Value)
            {
                int removed = 0;
                // FindObjectsOfTypeAll also returns loaded assets that are not in the scene, so
                // this edits every stage info currently in memory, not just the current stage.
                foreach (var stage in Resources.FindObjectsOfTypeAll<ClassicStageInfo>())
                {
                    if (stage == null)
                    {
                        continue;
                    }

                    var cats = stage.interactableCategories;
                    if (cats == null)
                    {
                        continue;
                    }

                    foreach (var cat in cats.categories)
                    {
                        if (cat.cards == null)
                        {
                            continue;
                        }
                        foreach (var card in cat.cards)
                        {
                            if (card == null)
                            {
                                continue;
                            }
                            var sc = card.spawnCard;
                            if (sc == null)
                            {
                                continue;
                            }
                            var name = sc.name;
                            // Case-insensitive substring match on the spawn card name, where any
                            // name containing Printer qualifies. A selection weight of 0 keeps the
                            // card out of weighted picks.
                            if (name.IndexOf("Duplicator", StringComparison.OrdinalIgnoreCase) >= 0
                                || name.IndexOf("3DPrinter", StringComparison.OrdinalIgnoreCase) >= 0
                                || name.IndexOf("Printer", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                card.selectionWeight = 0;
                                // Counts every matching card, including ones already zeroed on an
                                // earlier call.
                                removed++;
                            }
                        }
                    }
                }
                if (removed > 0) MultiBazarPlugin.Log.LogInfo("3D-принтеры убраны из пула сундуков: " + removed);
            }

            if (MultiBazarPlugin.EnableDrones.Value)
            {
                SpawnBazarDrones();
            }
        }

        private static void SpawnBazarDrones()
        {
            var prefab = FindDroneMaster();
            if (prefab == null)
            {
                MultiBazarPlugin.Log.LogWarning("Не найден префаб дрона для базара.");
                return;
            }

            if (Stage.instance == null) return;

            // Spawns one to three drones. A stageClearCount of 0 gives 1, 2 gives 2, and 5 is
            // capped at 3; with no run instance the count is 1.
            int count = Mathf.Clamp(Run.instance ? Run.instance.stageClearCount : 1, 1, 3);
            for (int i = 0; i < count; i++)
            {
                // Picks a random point in a 28 by 28 square centred on the world origin, at height
                // 0.2.
                var pos = new Vector3(UnityEngine.Random.Range(-14f, 14f), 0.2f, UnityEngine.Random.Range(-14f, 14f));
                var go = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.identity);
                go.name = "BazarDrone";
                // Spawned through NetworkServer so clients receive the object; ApplyStageRules
                // reaches this only while the server is active.
                NetworkServer.Spawn(go);
                // The master spawns its body at the same point, so the drone stands in the level.
                go.GetComponent<CharacterMaster>().SpawnBody(pos, Quaternion.identity);
                MultiBazarPlugin.Log.LogInfo("Дрон базара появился на позиции " + pos);
            }
        }

        /// <summary>
        /// Returns the first loaded GameObject whose name contains both Drone and Master,
        /// case-insensitively, or null if none does. Which object comes first depends on the order
        /// Unity returns them.
        /// </summary>
        private static GameObject FindDroneMaster()
        {
            foreach (var obj in Resources.FindObjectsOfTypeAll<GameObject>())
            {
                if (obj == null)
                {
                    continue;
                }
                var n = obj.name ?? "";
                if (n.IndexOf("Drone", StringComparison.OrdinalIgnoreCase) >= 0 && n.IndexOf("Master", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return obj;
                }
            }
            return null;
        }
    }
}
