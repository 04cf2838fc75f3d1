using System.Collections;
using System.Collections.Generic;

namespace Obvaria
{
	/// <summary>
	/// Keeps the last capacity items; once full, each Put replaces the oldest. Size and the
	/// enumeration cover only the items actually held, oldest first.
	/// </summary>
	public class CircularBuffer<T> : IEnumerable<T>
	{
		private readonly T[] items;
		private int start;
		private int size;

		public CircularBuffer(int capacity)
		{
			items = new T[capacity > 0 ? capacity : 1];
		}

		public int Size
		{
			get { return size; }
		}

		public void Put(T item)
		{
			if (size < items.Length)
			{
				items[(start + size) % items.Length] = item;
				size++;
			}
			else
			{
				items[start] = item;
				start = (start + 1) % items.Length;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < size; i++)
			{
				yield return items[(start + i) % items.Length];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
