/*
 * Keeps a single AdventureCodeCalls instance so other code can run its methods by name through
 * Unity's Invoke, private ones such as TestFunction included.
 */
using UnityEngine;

namespace Renvevo.Adventure
{
	public class AdventureCodeCalls : MonoBehaviour
	{
		private static AdventureCodeCalls instance;

        void Awake()
        {
            if (instance != null && instance != this)
            {
                // Destroys only this duplicate component, not its GameObject.
                Destroy(this);
            }
            else
            {
                instance = this;
            }
        }

        public static void InvokeFunction(string functionName)
        {
            // Needs Awake to have run on some instance first, because instance is unset until
            // then.
            instance.Invoke(functionName, 0f);
        }

        private void TestFunction()
        {
            Debug.Log("Hello world!");
        }
    }
}
