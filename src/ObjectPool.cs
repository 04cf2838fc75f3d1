using System.Collections.Generic;

/// <summary>
/// Hands out reusable instances, size of them created up front; once those are used up, Get
/// creates new ones.
/// </summary>
public class ObjectPool<T> where T : class, IReleaseable, new()
{
	private readonly Stack<T> available;

	public ObjectPool(int size)
	{
		available = new Stack<T>(size);
		for (int i = 0; i < size; i++)
		{
			available.Push(new T());
		}
	}

	public T Get()
	{
		return available.Count > 0 ? available.Pop() : new T();
	}
}
