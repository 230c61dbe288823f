// Stand-in for UnityEngine's MonoBehaviour: coroutines, Invoke and print on top of Behaviour.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null, false); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0, value);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
			return Scheduler.Start(this, routine, methodName, false);
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_method == methodName) Scheduler.Stop(c);
		}

		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_routine == routine) Scheduler.Stop(c);
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in m_coroutines.ToArray()) Scheduler.Stop(c);
		}

		public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.Invoke(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
