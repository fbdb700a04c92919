/*
 * Forwards plugin log messages to UnityEngine Debug.Log.
 */
using UnityEngine;

namespace Gallerex
{
    /// <summary>
    /// 플러그인 로그.
    /// </summary>
    public class Logger
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }
    }
}
