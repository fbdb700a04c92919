// Unity 엔진의 대역(stand-in): 메모리에만 저장한다.
using System.Collections.Generic;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private static Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue)
        {
            return values.ContainsKey(key) ? (int)values[key] : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            return values.ContainsKey(key) ? (string)values[key] : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }
    }
}
