/*
 * Replaces the center-screen death notice with a line naming the killer and shares that line with
 * other players. Damage to the local player is remembered so that, when that player dies, the
 * attacker of the last hit names the cause. The message is shown locally and sent through a routed
 * RPC whose handler is registered when the game starts. A pending marker then swallows the next
 * vanilla death notice, and receivers ignore their own echoed broadcast.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace Deathrattle;

[HarmonyPatch(typeof(Game), "Start")]
internal static class Game_Start_Patch
{
    static void Postfix()
    {
        // Without the RPC registry the handler is not registered, so deaths broadcast by other
        // players are not shown on this client.
        if (ZRoutedRpc.instance == null) 
        { 
            DeathrattlePlugin.Log.LogError("ZRoutedRpc not ready, death RPC not registered.");  
            return; 
        }
        ZRoutedRpc.instance.Register<string, string, Vector3>("Deathrattle_PlayerDied", RPC_PlayerDied);
    }

    static void RPC_PlayerDied(long sender, string playerName, string message, Vector3 position)
    {
        Player p = Player.m_localPlayer;
        // A broadcast naming the local player within 2 seconds of its own recorded death counts as
        // an echo, because the OnDeath prefix already showed it.
        if (p != null && p.GetPlayerName() == playerName && Time.time - DeathrattlePlugin.LocalDeathTime < 2f)
            return; // local player, already handled
        DeathrattlePlugin.Instance.OnPlayerDied(message, position);
    }
}

[HarmonyPatch(typeof(MessageHud), nameof(MessageHud.ShowMessage))]
internal static class MessageHud_ShowMessage_Patch
{
    private static string? _youDiedLocalized;

    // Returning false skips the original so the vanilla line never shows.
    private static bool Prefix(MessageHud.MessageType type, ref string text)
    {
        string? pending = DeathrattlePlugin.PendingLocalMessage;
        if (pending == null || type != MessageHud.MessageType.Center || text == null)
            return true;

        // A marker older than 10 seconds is dropped so unrelated later messages pass, e.g. marker
        // at 100.0, message at 111.0.
        if (Time.time - DeathrattlePlugin.PendingLocalTime > 10f) { DeathrattlePlugin.PendingLocalMessage = null; return true;}
        
        if (_youDiedLocalized == null && Localization.instance != null)
            _youDiedLocalized = Localization.instance.Localize("$msg_youdied");

        // Game may pass raw "$msg_youdied" or already-localized "You Died" string.
        bool isVanillaDeath = text.Contains("$msg_youdied") ||
                              (!string.IsNullOrEmpty(_youDiedLocalized) && text == _youDiedLocalized);
        if (!isVanillaDeath) return true;
        // Clearing the marker makes suppression one-shot: only the first matching vanilla notice
        // is hidden.
        DeathrattlePlugin.PendingLocalMessage = null;
        return false;
    }
}

[HarmonyPatch(typeof(Player), "OnDeath")]
internal static class Player_OnDeath_Patch
{
    static void Prefix(Player __instance)
    {
        // Other players' deaths arrive through the RPC instead.
        if (__instance == null || __instance != Player.m_localPlayer) return;
        string message = DeathrattlePlugin.Instance.BuildDeathMessage(__instance);
        // Cleared so a later death without fresh damage does not name an old attacker.
        DeathrattlePlugin.LastLocalHit = null;
        if (DeathrattlePlugin.Instance.MessagesEnabled)
        {
            // Only the local player sees their own death message.
            DeathrattlePlugin.PendingLocalMessage = message;
            DeathrattlePlugin.PendingLocalTime = Time.time;
        }
        // Set even when messages are disabled, so the echo check still works.
        DeathrattlePlugin.LocalDeathTime = Time.time;
        Vector3 position = __instance.transform.position;
        DeathrattlePlugin.Instance.OnPlayerDied(message, position);
        if (ZRoutedRpc.instance != null)
            ZRoutedRpc.instance.InvokeRoutedRPC(0, "Deathrattle_PlayerDied", __instance.GetPlayerName(), message, position);
    }
}

[HarmonyPatch(typeof(Character), nameof(Character.ApplyDamage))]
internal static class Character_ApplyDamage_Patch
{
    /// <summary>
    /// Each hit overwrites the last one, so the killing blow is the one remembered at death.
    /// </summary>
    static void Prefix(Character __instance, HitData hit) { if (__instance == Player.m_localPlayer) DeathrattlePlugin.LastLocalHit = hit; }
}

[BepInPlugin("deathrattle", "Deathrattle", "1.0.0")]
public class DeathrattlePlugin : BaseUnityPlugin
{
    public static DeathrattlePlugin Instance;
    public static ManualLogSource Log;
    public static HitData LastLocalHit;
    public static string? PendingLocalMessage;
    public static float PendingLocalTime, LocalDeathTime;
    private ConfigEntry<bool> messagesEnabled;
    public bool MessagesEnabled => messagesEnabled.Value;

    public void Awake()
    {
        Instance = this;
        Log = Logger;
        messagesEnabled = Config.Bind("General", "MessagesEnabled", true, "Show who or what killed a player");
        new Harmony("deathrattle").PatchAll();
    }

    /// <summary>
    /// Example: player "Ulf" hit by a character hovering as "Troll" gives "Ulf was killed by
    /// Troll"; with no hit, or a non-Character attacker, it gives "Ulf died".
    /// </summary>
    public string BuildDeathMessage(Player player) =>
        player.GetPlayerName() + (LastLocalHit?.GetAttacker() is Character attacker ? " was killed by " + attacker.GetHoverName() : " died");

    public void OnPlayerDied(string message, Vector3 position)
    {
        // Each client's own setting decides whether it shows local and received messages.
        if (MessagesEnabled) MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, message);
    }
}
