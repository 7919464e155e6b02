// Stand-in for the native share sheet and the OS's local notifications.
using System.Collections.Generic;
using UnityEngine;

public static class Device
{
	public static void ShareText(string title, string text)
	{
		Debug.Log("Share: " + title + "\n" + text);
	}
}

public static class LocalNotification
{
	public class Item
	{
		public string Id, Title, Text;
		public int DelaySeconds;
	}

	static readonly List<Item> s_items = new List<Item>();
	public static IReadOnlyList<Item> Scheduled { get { return s_items; } }

	// A notification scheduled again under the same id replaces the earlier one.
	public static void Schedule(string id, string title, string text, int delaySeconds)
	{
		s_items.RemoveAll(i => i.Id == id);
		s_items.Add(new Item { Id = id, Title = title, Text = text, DelaySeconds = delaySeconds });
		Debug.Log("Notification: " + id + " in " + delaySeconds + "s: " + title);
	}

	public static void CancelAll()
	{
		s_items.Clear();
		Debug.Log("Notification: all cancelled");
	}
}
