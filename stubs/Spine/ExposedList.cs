// Stand-in for the Spine runtime's ExposedList<T>: a growable list whose backing array Items is
// public. Entries 0 to Count-1 are the list; entries past Count are default (null), so Items[0] of
// an empty list reads null rather than failing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine {
	public class ExposedList<T> : IEnumerable<T> {
		public T[] Items;
		public int Count;

		public ExposedList () : this(4) {
		}

		public ExposedList (int capacity) {
			Items = new T[capacity];
		}

		public void Add (T item) {
			if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
			Items[Count++] = item;
		}

		public void Clear () {
			Array.Clear(Items, 0, Items.Length);
			Count = 0;
		}

		public IEnumerator<T> GetEnumerator () {
			for (int i = 0; i < Count; i++)
				yield return Items[i];
		}

		IEnumerator IEnumerable.GetEnumerator () {
			return GetEnumerator();
		}
	}
}
