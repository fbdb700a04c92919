// Unity 엔진의 대역(stand-in): 실행 중인 플랫폼은 호스트가 정한다.
namespace UnityEngine
{
    public class Application
    {
        public static RuntimePlatform platform;
    }
}
