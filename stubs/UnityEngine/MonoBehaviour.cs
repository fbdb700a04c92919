// Unity 엔진의 대역(stand-in): 코루틴은 시작할 때 첫 yield 까지 돌고, 그 뒤로는 EngineHost.Update() 마다 한 프레임씩 나아간다.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Object
    {
        public GameObject gameObject;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutine.MoveNext();
            if (!coroutine.isDone)
            {
                EngineHost.Add(coroutine);
            }
            return coroutine;
        }
    }
}
