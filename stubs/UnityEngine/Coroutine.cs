// Unity 엔진의 대역(stand-in): yield return null 은 한 프레임, yield return Coroutine 은 그 코루틴이 끝날 때까지 기다린다.
using System.Collections;

namespace UnityEngine
{
    public class Coroutine
    {
        private IEnumerator routine;
        private Coroutine waitFor;

        internal bool isDone;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal void MoveNext()
        {
            if (waitFor != null && !waitFor.isDone)
            {
                return;
            }
            if (routine.MoveNext())
            {
                waitFor = routine.Current as Coroutine;
            }
            else
            {
                isDone = true;
            }
        }
    }
}
