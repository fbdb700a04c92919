// Unity 엔진의 대역(stand-in): 플러그인이 쓰는 값만.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }
}
