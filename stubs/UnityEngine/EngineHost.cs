// Unity 엔진의 대역(stand-in): 엔진이 하는 일. Start() 는 [RuntimeInitializeOnLoadMethod] 메소드를 모두 한 번 부르고,
// Update() 는 돌고 있는 코루틴을 모두 한 프레임 나아가게 한다.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static List<Coroutine> coroutines = new List<Coroutine>();
        private static bool started;

        /// <summary>
        /// Unity runs [RuntimeInitializeOnLoadMethod] methods by itself at load. This stub runs
        /// none of them until the host calls Start, and any later Start call does nothing.
        /// </summary>
        public static void Start()
        {
            if (started)
            {
                return;
            }
            started = true;

            // 아직 타입이 쓰이지 않은 플러그인 어셈블리도 찾도록, 로드된 어셈블리가 참조하는 어셈블리까지 본다.
            List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly loaded in assemblies.ToArray())
            {
                foreach (AssemblyName reference in loaded.GetReferencedAssemblies())
                {
                    assemblies.Add(Assembly.Load(reference));
                }
            }

            string engine = typeof(EngineHost).Assembly.GetName().Name;
            List<Assembly> visited = new List<Assembly>();
            foreach (Assembly assembly in assemblies)
            {
                if (visited.Contains(assembly) || !Array.Exists(assembly.GetReferencedAssemblies(), delegate(AssemblyName name) { return name.Name == engine; }))
                {
                    continue;
                }
                visited.Add(assembly);
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                        {
                            method.Invoke(null, null);
                        }
                    }
                }
            }
        }

        public static void Update()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                coroutine.MoveNext();
            }
            coroutines.RemoveAll(delegate(Coroutine coroutine) { return coroutine.isDone; });
        }

        internal static void Add(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
        }
    }
}
