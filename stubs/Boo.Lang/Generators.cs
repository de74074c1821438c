// Stand-in for the old script runtime's generator base classes (Boo.Lang).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
	public abstract class GenericGenerator<T> : IEnumerable<T>
	{
		public abstract IEnumerator<T> GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>
	{
		protected int _state = 0;
		protected T _current;
		public T Current => _current;
		object IEnumerator.Current => _current;
		public virtual bool MoveNext() => false;
		public void Reset() => throw new NotSupportedException();
		public void Dispose() { }
		protected bool Yield(int state, T value) { _state = state; _current = value; return true; }
		protected bool YieldDefault(int state) { _state = state; _current = default; return true; }
	}
}
