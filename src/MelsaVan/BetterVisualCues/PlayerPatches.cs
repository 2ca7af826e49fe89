/*
 * Harmony patches that feed the game's item cast lifecycle into AnimationHandler for the items it
 * supports. The primary and secondary continue, cancel and finish hooks act only when the holding
 * character is local. Item creation and SetItemInstanceDataRPC are hooked for every copy of an
 * item, so each client redraws from the shared data. A last patch replaces ItemVFX.Shake outright.
 */
using ExitGames.Client.Photon;
using HarmonyLib;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
namespace MelsaVan.BetterVisualCues;
[HarmonyPatch(typeof(Item), "FinishCastPrimary")]
static class ItemUsedPatch
{
    /// <summary>
    /// Postfix, so it runs after the game's own FinishCastPrimary has completed.
    /// </summary>
    static void Postfix(Item __instance)
    {
        if (__instance.holderCharacter.IsLocal == false)
        {
            return;
        }
        if (AnimationHandler.IsItemSupported(__instance.name))
        {
            AnimationHandler.FinishedUse(__instance.name, __instance);
        }
    }
}
[HarmonyPatch(typeof(Item), "ContinueUsePrimary")]
static class ItemBeingUsedPatch
{
    /// <summary>
    /// Always returns true, so the game's ContinueUsePrimary still runs and the patch only adds the
    /// progress animation. The 0.01 threshold skips the first moments of a cast, and finished casts
    /// are not forwarded.
    /// </summary>
    static bool Prefix(Item __instance)
    {
        if (GUIManager.InPauseMenu)
        {
            return true;
        }
        if (__instance.holderCharacter.IsLocal == false)
        {
            return true;
        }
        if (__instance.isUsingPrimary && __instance.castProgress > 0.01f && __instance.finishedCast == false)
        {
            if (AnimationHandler.IsItemSupported(__instance.name))
            {
                AnimationHandler.PlayUsingAnimation(__instance.name, __instance, __instance.castProgress);
            }
        }
        return true;
    }
}
[HarmonyPatch(typeof(Item), "CancelUsePrimary")]
internal static class ItemStopUsedPatch
{
    /// <summary>
    /// A void prefix never blocks the original cancel. Cancels at a castProgress of 0.01 or below
    /// are not forwarded.
    /// </summary>
    static void Prefix(Item __instance)
    {
        if (GUIManager.InPauseMenu)
        {
            return;
        }
        if (__instance.holderCharacter.IsLocal == false)
        {
            return;
        }
        if (AnimationHandler.IsItemSupported(__instance.name) && __instance.castProgress > 0.01f)
        {
            AnimationHandler.CancelAnimation(__instance.name, __instance);
        }
    }
}
[HarmonyPatch(typeof(Item), "FinishCastSecondary")]
static class ItemSecondaryUsedFinishPatch
{
    static void Postfix(Item __instance)
    {
        if (__instance.holderCharacter.IsLocal == false)
        {
            return;
        }
        if (AnimationHandler.IsItemSupported(__instance.name))
        {
            AnimationHandler.FinishedSecondaryUse(__instance.name, __instance);
        }
    }
}
[HarmonyPatch(typeof(Item), "ContinueUseSecondary")]
static class ItemSecondaryBeingUsedPatch
{
    static void Prefix(Item __instance)
    {
        if (__instance.holderCharacter.IsLocal == false)
        {
            return;
        }
        if (__instance.isUsingSecondary && __instance.usingTimePrimary > 0.01f)
        {
            if (AnimationHandler.IsItemSupported(__instance.name))
            {
                AnimationHandler.PlaySecondaryUsingAnimation(__instance.name, __instance, __instance.castProgress);
            }
        }
    }
}
[HarmonyPatch(typeof(Item), "CancelUseSecondary")]
static class ItemStopUsedSecondaryPatch
{
    static void Prefix(Item __instance)
    {
        if (__instance.holderCharacter.IsLocal == false)
        {
            return;
        }
        if (__instance.isUsingSecondary)
        {
            if (AnimationHandler.IsItemSupported(__instance.name))
            {
                AnimationHandler.CancelSecondaryAnimation(__instance.name, __instance);
            }
        }
    }
}
[HarmonyPatch(typeof(Item), "SetItemInstanceDataRPC")]
static class ItemUpdatePatch
{
    /// <summary>
    /// Runs before the original stores instanceData, so the handler sees the new values while the
    /// item still holds the old ones. There is no IsLocal check here.
    /// </summary>
    static void Prefix(ItemInstanceData instanceData, Item __instance)
    {
        if (AnimationHandler.IsItemSupported(__instance.name))
        {
            AnimationHandler.ItemDataUpdated(__instance.name, instanceData, __instance);
        }
    }
}
[HarmonyPatch(typeof(Item), "Start")]
static class ItemCreatedPatch
{
    static void Postfix(Item __instance)
    {
        if (AnimationHandler.IsItemSupported(__instance.name))
        {
            AnimationHandler.ItemCreated(__instance.name, __instance);
        }
    }
}
[HarmonyPatch(typeof(ItemVFX), "Shake")]
static class ItemVFXPatch
{
    /// <summary>
    /// Returning false skips the original Shake, so this body replaces it entirely. Shake strength
    /// is scaled by deltaTime*60, which is about 1 at 60 frames per second and 2 at 30, keeping the
    /// shake per second similar across frame rates.
    /// </summary>
    static bool Prefix(ItemVFX __instance)
    {
        if (__instance.item.finishedCast == false)
        {
            GamefeelHandler.instance.AddPerlinShake(__instance.item.castProgress * __instance.shakeAmount * Time.deltaTime * 60f, 0.2f, 15f);
        }
        // The done sounds play only on a frame where the cast has finished and its progress is
        // back at exactly 0.
        if (__instance.item.finishedCast == true && __instance.item.castProgress == 0f)
        {
            for (int i = 0; i < __instance.doneSFX.Length; i++)
            {
                __instance.doneSFX[i].Play(__instance.transform.position);
            }
        }
        // Copies the item's progress so the VFX component's own castProgress stays in step with
        // the item.
        __instance.castProgress = __instance.item.castProgress;
        return false;
    }
}
