/*
 * Keeps spawned item GameObjects in one list per item kind, indexed by slot, and reserves slot 0
 * for an item that was the current activity when a new item took its slot. The Add methods put a
 * new item in a slot and destroy the old one, unless gameSystem.currentActivity is that old item,
 * in which case it is moved to slot 0. The Remove methods null a slot. The Activate methods check
 * fixed slots in order, activate the first item that is below 0.3 on y and not held by the input
 * system, and return whether one fired. Every list is indexed directly, so it must already hold an
 * entry (null is allowed) for each slot used.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemManagementSystem : MonoBehaviour
{
	public GameObject gameController;
	public GameSystem gameSystem;
	InputSystem inputSystem;
	DogMovement dogMovement;
	public int sausageAmount;
	/// <summary>
	/// Cycles from 1 to sausageAmount, one step per AddToSausageList call; the other counts are
	/// only set in Awake.
	/// </summary>
	public int sausageCount;
	public int footballCount;
	public int bouncingBallCount;
	public int crackerCount;

	/// <summary>
	/// Slot 0 holds a displaced active sausage, and ActivateSausageList reads slots 1 to 5.
	/// </summary>
	public List<GameObject> sausageList = new List<GameObject> ();
	public List<GameObject> singleItemList = new List<GameObject> ();
	public List<GameObject> footballList = new List<GameObject> ();
	public List<GameObject> bouncingBallList = new List<GameObject> ();
	public List<GameObject> crackerList = new List<GameObject> ();

	// Use this for initialization
	void Awake()
	{
		// The scene needs one object tagged GameController, carrying GameSystem and InputSystem,
		// and one tagged Player, carrying DogMovement, before any other method here runs.
		gameController = GameObject.FindGameObjectWithTag ("GameController");
		gameSystem = gameController.GetComponent<GameSystem>();
		inputSystem = gameController.GetComponent<InputSystem>();
		dogMovement = GameObject.FindGameObjectWithTag ("Player").GetComponent<DogMovement>();
		// The counts start at 1 so the cycle skips the reserved slot 0.
		sausageCount = 1;
		footballCount = 1;
		bouncingBallCount = 1;
		crackerCount = 1;
	}

	/// <summary>
	/// There are three cases: an empty slot takes the item; an idle occupant is destroyed first; an
	/// occupant that is the current activity is kept by moving it to slot 0.
	/// </summary>
	public void AddToSausageList(GameObject newSausage, int itemSlot)
	{
		if (sausageList [itemSlot] == null) {
			sausageList [itemSlot] = newSausage;
		}
		else if (gameSystem.currentActivity != sausageList [itemSlot]) {
			sausageList [itemSlot].GetComponent<ItemClass> ().DestroyItem ();
			sausageList [itemSlot] = newSausage;
		} 
		else {
			// Setting itemSlot to 0 lets a later RemoveFromSausageList call from that item clear
			// slot 0, not the slot that now holds the new sausage.
			sausageList [0] = sausageList [itemSlot];
			sausageList [0].GetComponent<ItemClass> ().itemSlot = 0;
			sausageList [itemSlot] = newSausage;
		}

		// With sausageAmount 3, successive adds move the count 1→2→3→1.
		sausageCount++;
		if (sausageCount > sausageAmount) {
			sausageCount = 1;
		}
	}

	/// <summary>
	/// It clears the given slot, not the index where the item was found, and does so only if the
	/// item is anywhere in the list.
	/// </summary>
	public void RemoveFromSausageList(GameObject oldSausage, int itemSlot)
	{
		if (sausageList.Contains (oldSausage)) {
			sausageList [itemSlot] = null;
		}
	}

	public bool ActivateSausageList()
	{
		// No sausage is activated while the dog is full, and slots 1 to 5 are tried in order, so
		// the lowest eligible slot wins.
		if (!dogMovement.isFull) {
			if (sausageList [1] != null) {
				if (sausageList [1].transform.position.y < 0.3f) {
					// This skips the item the player is currently holding through the input
					// system.
					if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != sausageList [1]) {
						sausageList [1].GetComponent<ItemClass> ().ActivateItem (false);
						return true;
					}
				}
			}


			if (sausageList [2] != null) {
				if (sausageList [2].transform.position.y < 0.3f) {
					if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != sausageList [2]) {
						sausageList [2].GetComponent<ItemClass> ().ActivateItem (false);
						return true;
					}
				}
			}

			if (sausageList [3] != null) {
				if (sausageList [3].transform.position.y < 0.3f) {
					if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != sausageList [3]) {
						sausageList [3].GetComponent<ItemClass> ().ActivateItem (false);
						return true;
					}
				}
			}

			if (sausageList [4] != null) {
				if (sausageList [4].transform.position.y < 0.3f) {
					if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != sausageList [4]) {
						sausageList [4].GetComponent<ItemClass> ().ActivateItem (false);
						return true;
					}
				}
			}

			if (sausageList [5] != null) {
				if (sausageList [5].transform.position.y < 0.3f) {
					if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != sausageList [5]) {
						sausageList [5].GetComponent<ItemClass> ().ActivateItem (false);
						return true;
					}
				}
			}
			return false;
		} 
		return false;
	}


	/// <summary>
	/// It follows the same replacement rule as sausages, but the displaced active item is flagged
	/// destroyOnFinish instead of having its itemSlot changed.
	/// </summary>
	public void AddToSingleItemList(GameObject item, int itemSlot)
	{
		if (singleItemList [itemSlot] == null) {
			singleItemList [itemSlot] = item;
		} 
		else if (gameSystem.currentActivity != singleItemList [itemSlot]) {
			singleItemList [itemSlot].GetComponent<ItemClass> ().DestroyItem ();
			singleItemList [itemSlot] = item;
		} 
		else {
			singleItemList [0] = singleItemList [itemSlot];
			singleItemList [0].GetComponent<ItemClass> ().destroyOnFinish = true;
			singleItemList [itemSlot] = item;
		}
	}

	/// <summary>
	/// It finds the slot with IndexOf, ignoring itemSlot, so only the first occurrence is cleared.
	/// </summary>
	public void RemoveFromSingleItemList(GameObject item, int itemSlot)
	{
		if (singleItemList.Contains (item)) {
			singleItemList [singleItemList.IndexOf (item)] = null;
		}
	}

	/// <summary>
	/// It returns true only when the slot's item is present, not grabbed, below y 0.3, not torn,
	/// and playedAmount is under 3. A play count of 3 or more always gives false.
	/// </summary>
	public bool ActivateSingleItem(int itemSlot, int playedAmount)
	{
		if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != singleItemList [itemSlot]) {
			if (singleItemList [itemSlot] != null && playedAmount < 3) {
				if (singleItemList [itemSlot].transform.position.y < 0.3f) {
					if (singleItemList [itemSlot].GetComponent<ItemClass> ().isTorn == false) {
						singleItemList [itemSlot].GetComponent<ItemClass> ().ActivateItem (false);
						return true;
					} 
					return false;
				} 
				return false;
			} 
			return false;
		} 
		return false;
	}

	/// <summary>
	/// It does nothing if no item sits in the Hairdryer slot.
	/// </summary>
	public void ActivateHairdryer()
	{
		if (singleItemList [(int)ItemScript.ItemTypes.Hairdryer] != null) {
			singleItemList [(int)ItemScript.ItemTypes.Hairdryer].GetComponent<ItemClass> ().PluggedInActivate ();
		}
	}

	/// <summary>
	/// It follows the same replacement rule as singleItemList, with a displaced active football
	/// flagged destroyOnFinish.
	/// </summary>
	public void AddToFootballList(GameObject item, int itemSlot)
	{
		if (footballList [itemSlot] == null) {
			footballList [itemSlot] = item;
		} 
		else if (gameSystem.currentActivity != footballList [itemSlot]) {
			footballList [itemSlot].GetComponent<ItemClass> ().DestroyItem ();
			footballList [itemSlot] = item;
		} 
		else {
			footballList [0] = footballList [itemSlot];
			footballList [0].GetComponent<ItemClass> ().destroyOnFinish = true;
			footballList [itemSlot] = item;
		}
	}

	public void RemoveFromFootballList(GameObject item, int itemSlot)
	{
		if (footballList.Contains (item)) {
			footballList [footballList.IndexOf (item)] = null;
		}
	}

	/// <summary>
	/// Only slots 1 to 3 are tried, in order, and only while playedAmount is below 3.
	/// </summary>
	public bool ActivateFootballList(int playedAmount)
	{
		if (playedAmount < 3) {
			if (footballList [1] != null) {
				if (footballList [1].transform.position.y < 0.3f) {
					if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != footballList [1]) {
						footballList [1].GetComponent<ItemClass> ().ActivateItem (false);
						return true;
					}
				}
			}

			if (footballList [2] != null) {
				if (footballList [2].transform.position.y < 0.3f) {
					if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != footballList [2]) {
						footballList [2].GetComponent<ItemClass> ().ActivateItem (false);
						return true;
					}
				}
			}

			if (footballList [3] != null) {
				if (footballList [3].transform.position.y < 0.3f) {
					if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != footballList [3]) {
						footballList [3].GetComponent<ItemClass> ().ActivateItem (false);
						return true;
					}
				}
			}
			return false;
		} 
		return false;
	}

	/// <summary>
	/// It follows the same replacement rule; no activate method reads this list here.
	/// </summary>
	public void AddToBouncingBallList(GameObject item, int itemSlot)
	{
		if (bouncingBallList [itemSlot] == null) {
			bouncingBallList [itemSlot] = item;
		} 
		else if (gameSystem.currentActivity != bouncingBallList [itemSlot]) {
			bouncingBallList [itemSlot].GetComponent<ItemClass> ().DestroyItem ();
			bouncingBallList [itemSlot] = item;
		} 
		else {
			bouncingBallList [0] = bouncingBallList [itemSlot];
			bouncingBallList [0].GetComponent<ItemClass> ().destroyOnFinish = true;
			bouncingBallList [itemSlot] = item;
		}
	}

	public void RemoveFromBouncingBallList(GameObject item, int itemSlot)
	{
		if (bouncingBallList.Contains (item)) {
			bouncingBallList [bouncingBallList.IndexOf (item)] = null;
		}
	}

	/// <summary>
	/// It follows the same replacement rule as the football and bouncing ball lists.
	/// </summary>
	public void AddToCrackerList(GameObject item, int itemSlot)
	{
		if (crackerList [itemSlot] == null) {
			crackerList [itemSlot] = item;
		} 
		else if (gameSystem.currentActivity != crackerList [itemSlot]) {
			crackerList [itemSlot].GetComponent<ItemClass> ().DestroyItem ();
			crackerList [itemSlot] = item;
		} 
		else {
			crackerList [0] = crackerList [itemSlot];
			crackerList [0].GetComponent<ItemClass> ().destroyOnFinish = true;
			crackerList [itemSlot] = item;
		}
	}

	public void RemoveFromCrackerList(GameObject item, int itemSlot)
	{
		if (crackerList.Contains (item)) {
			crackerList [crackerList.IndexOf (item)] = null;
		}
	}

	/// <summary>
	/// It tries slots 1 to 3 in order, with no fullness or play-count check, unlike the sausage and
	/// football versions.
	/// </summary>
	public bool ActivateCrackerList()
	{

		if (crackerList [1] != null) {
			if (crackerList [1].transform.position.y < 0.3f) {
				if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != crackerList [1]) {
					crackerList [1].GetComponent<ItemClass> ().ActivateItem (false);
					return true;
				}
			}
		}

		if (crackerList [2] != null) {
			if (crackerList [2].transform.position.y < 0.3f) {
				if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != crackerList [2]) {
					crackerList [2].GetComponent<ItemClass> ().ActivateItem (false);
					return true;
				}
			}
		}

		if (crackerList [3] != null) {
			if (crackerList [3].transform.position.y < 0.3f) {
				if (inputSystem.grabbedRigidbody == null || inputSystem.grabbedRigidbody.gameObject != crackerList [3]) {
					crackerList [3].GetComponent<ItemClass> ().ActivateItem (false);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// It only acts while the dog is wet. It plays a hint on whichever of the Hairdryer slot and
	/// slot 7 hold an item, or both, and returns true if any hint played.
	/// </summary>
	public bool CheckForWetHints()
	{
		if (dogMovement.isWet) {
			if (singleItemList [(int)ItemScript.ItemTypes.Hairdryer] != null && singleItemList [7] != null) {
				singleItemList [(int)ItemScript.ItemTypes.Hairdryer].GetComponent<ItemClass> ().PlayHint ();
				singleItemList [7].GetComponent<ItemClass> ().PlayHint ();
				return true;
			} 
			else if (singleItemList [(int)ItemScript.ItemTypes.Hairdryer] != null) {
				singleItemList [(int)ItemScript.ItemTypes.Hairdryer].GetComponent<ItemClass> ().PlayHint ();
				return true;
			} 
			else if (singleItemList [7] != null) {
				singleItemList [7].GetComponent<ItemClass> ().PlayHint ();
				return true;
			}
			return false;
		} 
		return false;
	}

	/// <summary>
	/// It plays the hairdryer hint whatever the dog's state, if that slot is filled.
	/// </summary>
	public void HintHairdryer()
	{
		if (singleItemList [(int)ItemScript.ItemTypes.Hairdryer] != null) {
			singleItemList [(int)ItemScript.ItemTypes.Hairdryer].GetComponent<ItemClass> ().PlayHint ();
		}
	}
}
