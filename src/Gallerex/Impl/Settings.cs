using UnityEngine;

namespace Gallerex.Impl
{
    /// <summary>
    /// 게임이 설정하는 플러그인 설정.
    /// </summary>
    public class Settings
    {
        public static string AppID;
        public static string AppUID;
        public static int MarketID;
        public static bool IsNetworkDebug;
        /// <summary>
        /// 네트워크 타임아웃(초).
        /// </summary>
        public static float NetworkTimeOut = 10f;
        public static bool DebugPurchase;
        public static RuntimePlatform TargetPlatform;
    }
}
