// Unity 엔진의 대역(stand-in): 이 속성이 붙은 정적 메소드는 EngineHost.Start() 가 부른다.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
