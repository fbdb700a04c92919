// Unity 엔진의 대역(stand-in): 콘솔에 쓴다.
using System;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
