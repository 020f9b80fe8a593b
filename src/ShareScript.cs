/*
 * Exposes an empty Share method that a UI event can call.
 */
using UnityEngine;

public class ShareScript : MonoBehaviour
{
	public void Share()
	{
	}
}
