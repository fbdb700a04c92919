// Unity 엔진의 대역(stand-in): 씬 전환이 없으므로 DontDestroyOnLoad 는 아무 일도 하지 않는다.
namespace UnityEngine
{
    public class Object
    {
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }
}
