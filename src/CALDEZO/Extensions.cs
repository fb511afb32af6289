using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;

namespace CALDEZO
{
    public static class Vector
    {
        public static Vector3 WithZ(Vector3 vector, float z) => new Vector3(vector.x, vector.y, z);
    }

    public static class Extensions
    {
        /// <summary>Sets the active flag and returns the object, for chaining.</summary>
        public static GameObject WithActiveFlag(this GameObject gameObject, bool active)
        {
            gameObject.SetActive(active);
            return gameObject;
        }

        /// <summary>Re-parents the object and returns it, for chaining.</summary>
        public static GameObject WithParent(this GameObject gameObject, Transform parent)
        {
            gameObject.transform.SetParent(parent);
            return gameObject;
        }

        public static void ForEachDo<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items.ToList()) action(item);
        }

        /// <summary>The error code, HTTP status and message in one line.</summary>
        public static string GetFormattedError(this PlayFabError error) => error.GenerateErrorReport();
    }

    /// <summary>Reads "key=value" arguments from the command line.</summary>
    public static class CommandLineArgsParser
    {
        public static bool HasArg(string key) => Parse(key, '=') != null;

        /// <summary>The value after the separator of the first argument named key, or null.</summary>
        public static string Parse(string key, char separator)
        {
            return Environment.GetCommandLineArgs()
                .Select(arg => arg.Split(new[] { separator }, 2))
                .Where(parts => parts.Length == 2 && parts[0].TrimStart('-') == key)
                .Select(parts => parts[1])
                .FirstOrDefault();
        }
    }
}

namespace CALDEZO.GameRules
{
    /// <summary>A countdown on the engine's clock.</summary>
    public class Cooldown
    {
        private readonly float seconds;
        private float endTime;

        public Cooldown(float seconds, bool start)
        {
            this.seconds = seconds;
            endTime = start ? Time.time + seconds : Time.time;
        }

        public float TimeRemaining => System.Math.Max(0, endTime - Time.time);

        public bool IsCoolingDown() => Time.time < endTime;

        public void Restart() => endTime = Time.time + seconds;
    }
}

namespace CALDEZO.PlayFabInventory
{
    /// <summary>A PlayFab catalog item id.</summary>
    [Serializable]
    public struct ItemId
    {
        public string id;
    }
}

namespace CALDEZO.SerializableTypes { }
namespace Breach { }
namespace BreachUI.FSM { }
