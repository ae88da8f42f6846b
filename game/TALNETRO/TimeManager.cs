using System.Collections;
using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// Persistent singleton that runs the backend calls' waits as coroutines, so they outlive the
    /// objects that started them.
    /// </summary>
    public class TimeManager : Singleton<TimeManager>
    {
        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }

        public void AddTimer(IEnumerator timer)
        {
            StartCoroutine(timer);
        }

        /// <summary>
        /// Stops the coroutine running this very enumerator; a fresh enumerator of the same method
        /// matches nothing and stops nothing.
        /// </summary>
        public void StopTimer(IEnumerator timer)
        {
            StopCoroutine(timer);
        }
    }
}
