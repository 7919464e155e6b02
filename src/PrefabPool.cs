/*
 * Pools clones of one prefab in two lists, available and used, and reuses returned objects before
 * instantiating new ones. Optional get and return callbacks are run with the item written into
 * their first parameter. A caller gets items with Get and hands them back with ReturnItem, and
 * ExpandPool pre-creates objects by doing both in turn.
 */
using UnityEngine;
using System.Collections.Generic;

/** 유니티 프리팹 관리를 위한 풀 구조체 */

public class PrefabPool{
	List<GameObject> available;
	List<GameObject> used;

	EventDelegate returnAction;
	EventDelegate getAction;

	GameObject original;
	int numbering;


	public PrefabPool(string path)
	{
		this.original = Resources.Load<GameObject> (path);
		this.available = new List<GameObject> ();
		this.used = new List<GameObject> ();
	}

	public PrefabPool(GameObject original)
	{
		this.original = original;
		this.available = new List<GameObject> ();
		this.used = new List<GameObject> ();
	}

	//주어진 갯수 만큼 유지되도록 Pool의 오브젝트를 보충해준다.
	public void ExpandPool(int n)
	{
		//현재 사용중 + 대기중인 객체의 갯수 n
		int availableAmount = this.available.Count + this.used.Count;
		//부족한 수량
		availableAmount = n - availableAmount;
		//return하지 않을 변수임으로 담을 list를 만든다.
		List<GameObject> temp = new List<GameObject>();
		//얻어 온다.
		for (int i=0; i<availableAmount; i++) {
			// Example: with no available items, one used item and n = 3, the shortfall is 2, so
			// two new clones are made and then both are returned to available. A negative
			// shortfall skips both loops.
			temp.Add(this.Get() );
		}
		//그리고 반환
		for (int i=0; i<availableAmount; i++) {
			this.ReturnItem(temp[i]);
		}
	}

	public GameObject Get()
	{
		GameObject item;
		if (available.Count>0) {
			item = this.available[0];
			this.available.Remove(item);
			this.used.Add(item);
		} else {
			// New clones get a "--" suffix plus a running count, so the third clone made by this
			// pool ends in "--3".
			item = GameObject.Instantiate (original);
			numbering ++;

			item.name += "--" + numbering;

			this.used.Add(item);
		}
		if(getAction != null)
		{
			// getAction must already have at least one parameter, because slot 0 is overwritten
			// with the item before each execution.
			this.getAction.parameters[0] = new EventDelegate.Parameter(item);
			this.getAction.Execute ();
		}
		return item;
	}

	public GameObject Get(Transform parent, bool worldPositionStays = false)
	{
		GameObject item;
		if (available.Count>0) {
			item = this.available[0];
			// Entries destroyed while waiting compare equal to null in Unity, so they are dropped
			// and the lookup retries until it finds a live item or instantiates a new one.
			if (item == null)
			{
				this.available.Remove(item);
				return Get(parent, worldPositionStays);
			}
			item.transform.SetParent(parent, worldPositionStays);
			this.available.Remove(item);
			this.used.Add(item);
		} else {
			item = GameObject.Instantiate (original, parent, worldPositionStays);
			numbering ++;

			item.name += "--" + numbering;

			this.used.Add(item);
		}
		if(getAction != null)
		{
			this.getAction.parameters[0] = new EventDelegate.Parameter(item);
			this.getAction.Execute ();
		}
		return item;
	}
	
	public void Clear()
	{
		// Only the lists are emptied and the objects are not destroyed; returnAction is cleared,
		// but getAction stays set.
		available.Clear ();
		used.Clear ();
		returnAction = null;
	}
	public void ReturnItem(GameObject item) {
		// Only items currently in used move to available. An item that is unknown or returned
		// twice is logged, and no callback runs.
		if (!this.used.Remove (item)) {
			Debug.LogError ("존재하지 않는 아이템을 풀에서 삭제 - "+item.name);
		} else {
			this.available.Add(item);

			if(returnAction != null)
			{
				this.returnAction.parameters[0] = new EventDelegate.Parameter(item);
				this.returnAction.Execute ();
			}
		}
	}

	public void SetReturnAction(EventDelegate returnAction)
	{
		this.returnAction = returnAction;
	}

	public void SetGetAction(EventDelegate getAction)
	{
		this.getAction = getAction;
	}
}
