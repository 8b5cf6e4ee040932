// Plays BepInEx's and the game's part.
using Deathrattle;
using UnityEngine;

new DeathrattlePlugin().Awake();
// The RPC instance has to exist before Game.Start runs, or the death RPC is not registered.
ZRoutedRpc.instance = new();
new Game().Start();
Player.m_localPlayer = new() { m_name = "Erik" };
Player.m_localPlayer.ApplyDamage(new HitData(new Character { m_name = "Troll" }));
Time.time = 5;
// Simulates another player's death message arriving over the routed RPC.
ZRoutedRpc.instance.InvokeRoutedRPC(0, "Deathrattle_PlayerDied", "Ragnar", "Ragnar died", new Vector3(1, 2, 3));
