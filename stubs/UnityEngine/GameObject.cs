// Unity 엔진의 대역(stand-in): 이름으로 찾고, 컴포넌트를 붙이고, SendMessage 로 컴포넌트의 메소드를 부른다.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        private static List<GameObject> gameObjects = new List<GameObject>();

        private string name;
        private List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
            gameObjects.Add(this);
        }

        public static GameObject Find(string name)
        {
            return gameObjects.Find(delegate(GameObject gameObject) { return gameObject.name == name; });
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : MonoBehaviour
        {
            foreach (MonoBehaviour component in components)
            {
                if (component is T)
                {
                    return (T)component;
                }
            }
            return null;
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour component in components)
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // When no component has the method, this stub does nothing, unlike Unity, which by
                // default logs an error.
                if (method != null)
                {
                    method.Invoke(component, new object[] { value });
                }
            }
        }
    }
}
