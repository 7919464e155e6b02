// Stands in for the character-select screen's own script, which is not in the files: its close button.
using UnityEngine;

public class CharacterSelectClose : MonoBehaviour
{
	public void Close() => Destroy(gameObject);
}
