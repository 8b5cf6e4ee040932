/*
 * Drives the plugin through the stubbed game and compares what it prints as text. The plugin is
 * woken once, in the static constructor. Before each act, Run does three things: it rebinds
 * MessagesEnabled, which returns the shared entry so the new value reaches the plugin; it installs
 * a fresh RPC instance and restarts the game; and it advances the clock. Run then captures console
 * output, so the test sees the shown message or the logged error.
 */
using System;
using System.IO;
using Deathrattle;
using UnityEngine;
using Xunit;

public class DeathrattleTests
{
    static DeathrattleTests() => new DeathrattlePlugin().Awake();

    private static string Run(bool messagesEnabled, Action act)
    {
        DeathrattlePlugin.Instance.Config.Bind("General", "MessagesEnabled", true, "").Value = messagesEnabled;
        ZRoutedRpc.instance = new();
        new Game().Start();
        Time.time += 100;
        var console = new StringWriter();
        Console.SetOut(console);
        act();
        return console.ToString().Trim();
    }

    private static void LocalDeath()
    {
        Player.m_localPlayer = new() { m_name = "Erik" };
        Player.m_localPlayer.ApplyDamage(new HitData(new Character { m_name = "Troll" }));
    }

    /// <summary>
    /// Expects a single centred line naming the killer where the stub's untranslated death banner
    /// would otherwise appear.
    /// </summary>
    [Fact]
    public void LocalDeathNamesKillerOnceInPlaceOfBanner() => Assert.Equal("Center: Erik was killed by Troll", Run(true, LocalDeath));

    [Fact]
    public void OtherPlayersDeathIsShown() =>
        Assert.Equal("Center: Ragnar died", Run(true, () => ZRoutedRpc.instance.InvokeRoutedRPC(0, "Deathrattle_PlayerDied", "Ragnar", "Ragnar died", new Vector3())));

    [Fact]
    public void MessagesOffKeepsBanner() => Assert.Equal("Center: $msg_youdied", Run(false, LocalDeath));

    [Fact]
    public void GameStartWithoutRpcLogsError() =>
        Assert.Equal("ZRoutedRpc not ready, death RPC not registered.", Run(true, () => { ZRoutedRpc.instance = null; new Game().Start(); }));
}
