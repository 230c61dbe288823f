// Stand-in for UnityEngine's coroutines and yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation), with the scheduler that resumes them and runs Invoke calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction {
		internal bool m_done;
		internal AsyncOperation(bool done) { m_done = done; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal enum Wait { Frame, Seconds, EndOfFrame, Routine, Async }
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_method;
		internal bool m_done, m_running, m_nested;
		internal Wait m_wait;
		internal int m_frame;
		internal double m_until;
		internal object m_on;
		internal Coroutine() { }
	}

	internal static class Scheduler {
		sealed class Invocation {
			internal MonoBehaviour owner;
			internal string method;
			internal double time;
			internal float rate;
			internal int frame;
			internal bool cancelled;
		}

		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();

		internal static void Reset() {
			s_coroutines.Clear();
			s_invokes.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method, bool nested) {
			if (routine == null) {
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine, m_method = method, m_nested = nested };
			s_coroutines.Add(c);
			owner.m_coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(Coroutine c) {
			if (c.m_done) return;
			if (c.m_wait == Coroutine.Wait.Routine && ((Coroutine)c.m_on).m_nested) Stop((Coroutine)c.m_on);
			Finish(c);
		}

		static void Finish(Coroutine c) {
			c.m_done = true;
			c.m_owner.m_coroutines.Remove(c);
			foreach (Coroutine w in s_coroutines.ToArray()) {
				if (!w.m_done && w.m_wait == Coroutine.Wait.Routine && w.m_on == c) Advance(w);
			}
		}

		// Runs the routine to its next yield and records what it waits for.
		static void Advance(Coroutine c) {
			if (c.m_done || c.m_running) return;
			if (Object.IsNull(c.m_owner)) {
				Finish(c);
				return;
			}
			bool more;
			c.m_running = true;
			try {
				more = c.m_routine.MoveNext();
			}
			catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			c.m_running = false;
			if (c.m_done) return;
			if (!more) {
				Finish(c);
				return;
			}
			object y = c.m_routine.Current;
			c.m_on = null;
			c.m_wait = Coroutine.Wait.Frame;
			c.m_frame = Time.frameCount + 1;
			if (y is WaitForSeconds) {
				c.m_wait = Coroutine.Wait.Seconds;
				c.m_until = Time.Now + ((WaitForSeconds)y).m_seconds;
			}
			else if (y is WaitForEndOfFrame) {
				c.m_wait = Coroutine.Wait.EndOfFrame;
				if (Engine.s_phase != Engine.Phase.Idle && Engine.s_phase != Engine.Phase.EndOfFrame) c.m_frame = Time.frameCount;
			}
			else if (y is IEnumerator) {
				Coroutine inner = Start(c.m_owner, (IEnumerator)y, null, true);
				if (inner != null && !inner.m_done) {
					c.m_wait = Coroutine.Wait.Routine;
					c.m_on = inner;
				}
			}
			else if (y is Coroutine) {
				if (!((Coroutine)y).m_done) {
					c.m_wait = Coroutine.Wait.Routine;
					c.m_on = y;
				}
			}
			else if (y is AsyncOperation) {
				if (!((AsyncOperation)y).m_done) {
					c.m_wait = Coroutine.Wait.Async;
					c.m_on = y;
				}
			}
		}

		// Resumes every coroutine whose wait ends at this point of the frame.
		internal static void Resume(Engine.Phase phase) {
			foreach (Coroutine c in s_coroutines.ToArray()) {
				if (c.m_done) continue;
				bool due;
				// No case ends a wait in the Fixed phase, so Resume(Phase.Fixed) only clears
				// finished coroutines; Unity resumes coroutines that yield WaitForFixedUpdate
				// after each fixed step.
				switch (c.m_wait) {
					case Coroutine.Wait.Frame: due = phase == Engine.Phase.Update && Time.frameCount >= c.m_frame; break;
					case Coroutine.Wait.Seconds: due = phase == Engine.Phase.Update && Time.frameCount >= c.m_frame && Time.Now >= c.m_until; break;
					case Coroutine.Wait.Async: due = phase == Engine.Phase.Update && ((AsyncOperation)c.m_on).m_done; break;
					case Coroutine.Wait.EndOfFrame: due = phase == Engine.Phase.EndOfFrame && Time.frameCount >= c.m_frame; break;
					default: due = false; break;
				}
				if (due) Advance(c);
			}
			s_coroutines.RemoveAll(c => c.m_done);
			if (phase == Engine.Phase.Update) RunInvokes();
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time, float rate) {
			if (Engine.FindMethod(owner.GetType(), method, 0, null) == null) {
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			s_invokes.Add(new Invocation { owner = owner, method = method, time = Time.Now + Math.Max(0f, time), rate = rate, frame = Time.frameCount });
		}

		static void RunInvokes() {
			foreach (Invocation i in s_invokes.ToArray()) {
				for (int n = 0; n < 100 && !i.cancelled && Time.frameCount > i.frame && Time.Now >= i.time; n++) {
					if (Object.IsNull(i.owner)) {
						i.cancelled = true;
						break;
					}
					if (i.rate < 0f) i.cancelled = true;
					else if (i.rate == 0f) i.frame = Time.frameCount;
					else i.time += i.rate;
					Engine.Call(i.owner, Engine.FindMethod(i.owner.GetType(), i.method, 0, null), null);
				}
			}
			s_invokes.RemoveAll(i => i.cancelled);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method) {
			foreach (Invocation i in s_invokes) if (i.owner == owner && (method == null || i.method == method)) i.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method) {
			foreach (Invocation i in s_invokes) if (!i.cancelled && i.owner == owner && (method == null || i.method == method)) return true;
			return false;
		}
	}
}
