/*
 * Holds a list of transforms with no duplicates: adding skips a transform already present, and
 * removing an absent one does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class LookAtSystem : MonoBehaviour
{
	public List<Transform> SceneLookAtList = new List<Transform>();

	public void AddToLookAtList(Transform newTransform)
	{
		bool lookAtBool = SceneLookAtList.Contains (newTransform);
		if (lookAtBool == false) {
			SceneLookAtList.Add (newTransform);
		}
	}

	public void RemoveFromLookAtList(Transform removeTransform)
	{
		SceneLookAtList.Remove (removeTransform);
	}
}
