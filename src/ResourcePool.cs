/*
 * Generic pool of new()-constructible objects that moves items between available and used lists.
 * Optional get and return callbacks are run with the item written into their first parameter.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourcePool<T> where T : new()
{
	List<T> available;
	List<T> used;

	EventDelegate returnAction;
	EventDelegate getAction;

	public ResourcePool()
	{
		this.available = new List<T>();
		this.used = new List<T>();
	}

	public ResourcePool(int initialNumber)
	{
		this.available = new List<T>();
		this.used = new List<T>();

		// Pre-creates initialNumber items into available. Zero or a negative number creates none.
		for (int i = 0; i < initialNumber; i++)
		{
			this.available.Add(new T());
		}
	}

	public void SetGetAction(EventDelegate getAction)
	{
		this.getAction = getAction;
	}

	public T Get()
	{
		T item;
		if (available.Count > 0)
		{
			item = this.available[0];
			// Reuses the oldest returned item first, and creates a new T only when none are
			// waiting.
			this.available.Remove(item);
			this.used.Add(item);
		}
		else
		{
			item = new T();
			this.used.Add(item);
		}
		if(getAction != null)
		{
			// getAction must already have a parameter at slot 0, which is overwritten with the
			// item on each call.
			this.getAction.parameters[0] = new EventDelegate.Parameter(item);
			this.getAction.Execute ();
		}
		return item;
	}

	public void ReturnItem(T item)
	{
		// The item goes into available whether or not Remove found it in used, so returning it
		// twice lists it twice.
		this.used.Remove(item);
		this.available.Add(item);

		if(returnAction != null)
		{
			this.returnAction.parameters[0] = new EventDelegate.Parameter(item);
			this.returnAction.Execute ();
		}
	}

	public void Clear()
	{
		// Both lists are forgotten and returnAction is dropped, but getAction stays set.
		available.Clear();
		used.Clear();
		returnAction = null;
	}

	public void SetReturnAction(EventDelegate returnAction)
	{
		this.returnAction = returnAction;
	}
}
