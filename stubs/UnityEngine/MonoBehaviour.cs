// Stand-in for the Unity engine's MonoBehaviour (the engine is not here): the base of the game's
// scripts, with coroutines and Invoke; EngineHost calls their messages (Awake, Update, ...) by name.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        /// <summary>Runs routine to its first yield now; null (with an error logged) on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine);
        }

        /// <summary>Starts the named IEnumerator method (private ones too).</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = EngineHost.FindMessage(GetType(), methodName, 0);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return EngineHost.StartCoroutine(this, (IEnumerator)method.Invoke(this, null));
        }

        /// <summary>Stops the coroutine running this very enumerator, if any.</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineHost.coroutines.ToArray())
                if (c.owner == this && c.routine == routine) c.done = true;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this);
        }

        /// <summary>Calls the named method (private ones too) after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            EngineHost.Invoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            EngineHost.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvoke(this, methodName);
        }
    }
}
