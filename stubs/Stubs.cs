// Plain stand-ins for Unity, BepInEx and the game: only what the plugin calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3(float x, float y, float z) { public float x = x, y = y, z = z; }
    /// <summary>
    /// Time.time is a writable field here, unlike Unity, where it is a read-only property set by
    /// the engine.
    /// </summary>
    public static class Time { public static float time; }
    public class Transform { public Vector3 position; }
    public class MonoBehaviour { public Transform transform = new(); }
}

namespace BepInEx
{
    public class BepInPlugin(string guid, string name, string version) : Attribute;
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public Logging.ManualLogSource Logger { get; } = new();
        public Configuration.ConfigFile Config { get; } = new();
    }
}

namespace BepInEx.Logging { public class ManualLogSource { public void LogError(object data) => Console.WriteLine(data); } }

namespace BepInEx.Configuration
{
    public class ConfigEntry<T> { public T Value; }
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), object> entries = new();
        /// <summary>
        /// Keeps entries only in memory and ignores the description, unlike BepInEx, which also
        /// saves bound entries to the plugin's config file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            (ConfigEntry<T>)(entries.GetValueOrDefault((section, key)) ?? (entries[(section, key)] = new ConfigEntry<T> { Value = defaultValue }));
    }
}

public class Game { public void Start() { } }

public class HitData(Character attacker) { public Character GetAttacker() => attacker; }

public class Character : UnityEngine.MonoBehaviour
{
    public string m_name;
    public string GetHoverName() => m_name;
    public void ApplyDamage(HitData hit) => OnDeath();
    protected virtual void OnDeath() { }
}

public class Player : Character
{
    public static Player m_localPlayer;
    public string GetPlayerName() => m_name;
    protected override void OnDeath() => MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, "$msg_youdied");
}

public class MessageHud
{
    public static MessageHud instance = new();
    public enum MessageType { Center }
    public void ShowMessage(MessageType type, string text) => Console.WriteLine($"{type}: {text}");
}

public class Localization
{
    public static Localization instance = new();
    public string Localize(string text) => text.Replace("$msg_youdied", "You died");
}

public class ZRoutedRpc
{
    public static ZRoutedRpc instance;
    private readonly Dictionary<string, Delegate> handlers = new();
    public void Register<T, U, V>(string name, Action<long, T, U, V> handler) => handlers[name] = handler;
    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters) =>
        handlers.GetValueOrDefault(methodName)?.DynamicInvoke([0L, .. parameters]);
}
