// Stand-in for the engine's coroutine scheduler and yield instructions (WaitForSeconds, Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal bool done;
	}

	internal sealed class Routine
	{
		public MonoBehaviour owner;
		public IEnumerator e;
		public string name;
		public Coroutine handle = new Coroutine();
		public object wait;
		public double resumeAt;
		public int yieldFrame;
		public bool over;
	}

	public static partial class Headless
	{
		internal static List<Routine> routines = new List<Routine>();

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string name)
		{
			if (e is null) throw new NullReferenceException("routine is null");
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = owner, e = e, name = name };
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		// Runs the routine up to its next yield and records what it waits for.
		static void Advance(Routine r)
		{
			bool more;
			try { more = r.e.MoveNext(); }
			catch (Exception ex) { Fail(ex); End(r); return; }
			if (r.over) return;
			if (!more) { End(r); return; }
			object y = r.e.Current;
			r.yieldFrame = Time.frameCount;
			r.wait = y;
			if (y is WaitForSeconds w) r.resumeAt = now + w.seconds;
			else if (y is IEnumerator inner) r.wait = StartRoutine(r.owner, inner, null);
		}

		static void End(Routine r) { r.over = true; r.handle.done = true; }

		internal static void StopRoutines(Predicate<Routine> match)
		{
			foreach (var r in routines) if (!r.over && match(r)) End(r);
		}

		static bool Ready(Routine r)
		{
			switch (r.wait)
			{
				case WaitForSeconds _: return now + 1e-6 >= r.resumeAt;
				case Coroutine c: return c.done;
				default: return true;
			}
		}

		static void ResumeRoutines()
		{
			foreach (var r in routines.ToArray())
				if (!r.over && r.yieldFrame < Time.frameCount && Ready(r)) Advance(r);
			routines.RemoveAll(r => r.over);
		}
	}
}
