/*
 * Serializable list of owned character indices: HasCharacter scans it linearly, and
 * AddCharacterIndex appends without checking for duplicates.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class CharacterUnlockData
{
	public List<int> ownedCharacter;

	public CharacterUnlockData()
	{
		this.ownedCharacter = new List<int> ();
	}

	public bool HasCharacter(int index)
	{
		return this.ownedCharacter.Contains (index);
	}

	public void AddCharacterIndex(int index)
	{
		this.ownedCharacter.Add (index);
	}
}
