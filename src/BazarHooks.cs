/*
 * Connects the game to the shop through two Harmony postfixes. When the first player body of a
 * stage starts, stage setup runs: gold first, then world rules. Every character death may award
 * gold to a player killer. Each entry point catches and logs its own exceptions, so a failure
 * never propagates into the patched game method.
 */
using System;
using HarmonyLib;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MultiBazar
{
    public static class BazarHooks
    {
        public static void OnStageBegin()
        {
            try
            {
                // Both steps share one try block, so an exception in gold handling skips the world
                // rules for that call.
                BazarState.HandleStageStart();
                BazarWorld.ApplyStageRules();
            }
            catch (Exception e)
            {
                MultiBazarPlugin.Log.LogError("Ошибка старта стадии: " + e);
            }
        }

        public static void OnCharacterDeath(CharacterBody victim, CharacterMaster attacker)
        {
            try
            {
                // Gold is awarded only on the server and only to player-controlled killers.
                if (!NetworkServer.active || attacker == null || attacker.playerCharacterMasterController == null)
                    return;

                int gold = MultiBazarPlugin.GoldPerKill.Value;
                if (gold <= 0) return;

                // The boss multiplier needs a victim with a master that is flagged masterless or
                // is a boss. For example, with 10 gold per kill a boss pays 50.
                bool isBoss = victim != null && victim.master != null && (victim.bodyFlags.HasFlag(CharacterBody.BodyFlags.Masterless) || victim.isBoss);
                BazarState.AddGold(attacker, isBoss ? gold * 5 : gold, false);
            }
            catch (Exception e)
            {
                MultiBazarPlugin.Log.LogError("Ошибка начисления голды: " + e);
            }
        }
    }

    internal sealed class BossSpawnControllerMarker : MonoBehaviour
    {
    }

    /// <summary>
    /// Runs after Start of every character body. Only player-controlled ones pass the checks below,
    /// and the first one that does in a stage triggers its stage setup.
    /// </summary>
    [HarmonyPatch(typeof(CharacterBody), "Start")]
    internal static class PatchStageBegin
    {
        private static Stage lastStage;

        [HarmonyPostfix]
        private static void Postfix(CharacterBody __instance)
        {
            try
            {
                if (__instance == null) return;
                if (__instance.master == null) return;
                if (__instance.master.playerCharacterMasterController == null) return;
                if (Stage.instance == lastStage) return;
                lastStage = Stage.instance;
                BazarHooks.OnStageBegin();
            }
            catch (Exception e)
            {
                MultiBazarPlugin.Log.LogError("PatchStageBegin: " + e);
            }
        }
    }

    [HarmonyPatch(typeof(GlobalEventManager), "HandleCharacterDeath")]
    internal static class PatchCharacterDeath
    {
        [HarmonyPostfix]
        private static void Postfix(DamageReport damageReport)
        {
            try
            {
                if (damageReport == null) return;
                var victim = damageReport.victimBody;
                var attackerBody = damageReport.attackerBody;
                var attacker = attackerBody != null ? attackerBody.master : null;
                // Falls back to the report's attacker master when the attacker body is gone or has
                // no master.
                if (attacker == null && damageReport.attackerMaster != null) attacker = damageReport.attackerMaster;
                BazarHooks.OnCharacterDeath(victim, attacker);
            }
            catch (Exception e)
            {
                MultiBazarPlugin.Log.LogError("PatchCharacterDeath: " + e);
            }
        }
    }
}
