using UnityEngine;

namespace RootMotion {
	// Propagates trigger events to a target GameObject.
	public class TriggerEventBroadcaster : MonoBehaviour {
		
		/// <summary>
		/// While this is null, trigger events are dropped without notice.
		/// </summary>
		public GameObject target; // The target to broadcast the trigger events to
		
		// Calls	target.SendMessage("OnTriggerEnter", collider, SendMessageOptions.DontRequireReceiver);
		void OnTriggerEnter(Collider collider) { 
			// DontRequireReceiver means a target with no matching method gives no error. Target
			// must not be this GameObject, or the message calls this method again and recurses.
			if (target != null) target.SendMessage("OnTriggerEnter", collider, SendMessageOptions.DontRequireReceiver);
		}
		
		// Calls	target.SendMessage("OnTriggerStay", collider, SendMessageOptions.DontRequireReceiver);
		void OnTriggerStay(Collider collider) { 
			if (target != null) target.SendMessage("OnTriggerStay", collider, SendMessageOptions.DontRequireReceiver);
		}
		
		// Calls	target.SendMessage("OnTriggerExit", collider, SendMessageOptions.DontRequireReceiver);
		void OnTriggerExit(Collider collider) { 
			if (target != null) target.SendMessage("OnTriggerExit", collider, SendMessageOptions.DontRequireReceiver);
		}
	}
}
