using UnityEngine;

public class VirtualTouch:MonoBehaviour {
	private static VirtualTouch _vtHandler;
	protected static VTouch[] VTouches = null;

	public delegate void VirtualTouchInput(VTouch touch);

	protected static event VirtualTouchInput VirtualTouchCallback;
	protected static event VirtualTouchInput VtTestCallback;

	public static bool InputBusy = false;

	//virtual touch class that converts mouse or touches to this
	public class VTouch {
		//make a list w/ all the things a Touch class would have 
		public Vector3 Position, RawPosition;
		public Vector2 DeltaPosition;
		public float DeltaTime;
		public TouchPhase Phase;
		public int TouchIndex;
		public float TestDepth, TestDistSqr, TestHeight;
		public bool TouchOverridden, Used;

		//this included making a vtouch based off another touch's info
		public VTouch(Touch value ) {
			Position = value.position;
			RawPosition = value.position;
			DeltaPosition = value.deltaPosition;
			DeltaTime = value.deltaTime;
			Phase = value.phase;
			TouchIndex = value.fingerId;
			// Infinity as a starting value means any finite measured value compares smaller.
			TestDepth = System.Single.PositiveInfinity;
			TestDistSqr = System.Single.PositiveInfinity;
			TestHeight = System.Single.PositiveInfinity;
			TouchOverridden = false;
			Used = false;
		}

		public VTouch() {
			Position = Vector3.zero;
			RawPosition = Vector3.zero;
			DeltaPosition = Vector3.zero;
			DeltaTime = 0;
			//this is so we can set it to top state for our conditions further down
			Phase = TouchPhase.Canceled;
			// -1 marks a touch tied to no finger.
			TouchIndex = -1;
			TestDepth = System.Single.PositiveInfinity;
			TestDistSqr = System.Single.PositiveInfinity;
			TestHeight = System.Single.PositiveInfinity;
			TouchOverridden = false;
			Used = false;
		}

		 
		//here it converts a Touch to a VTouch
		public static implicit operator VTouch(Touch value){ 
			return new VTouch (value);
		}
	}

	//so people can check our vtouches
	public static bool HasTouchIndex(int touchIndexTest){
		if (VTouches == null) {
			return false;
		}
		foreach (VTouch t in VTouches) {
			if (t != null && t.TouchIndex == touchIndexTest) {
				return true;
			}
		}
		return false;
	}

	void Update()
	{
		//this is for mobile here
		//if the touch count is bigger than 11 it also cant be a touch
		if (Input.touchCount > 0 && Input.touchCount <= 11 && Application.platform == RuntimePlatform.Android){
			// More than 11 touches on Android falls through and leaves no touches for that frame.
			VTouches = new VTouch[Input.touchCount];
			//if theres any amount of touches in the Input "Touch" class that means that someones touched the screen
			for (int i=0; i < VTouches.Length; i++){
				VTouches[i] = Input.touches [i];
			}
		//on computer
		}
		else
		{
			// A new press of either button switches on mouse mode, which stays on every frame
			// until ResetMouseTouch clears it.
			if (Application.platform != RuntimePlatform.Android && (Input.GetMouseButtonDown (0)
				|| Input.GetMouseButtonDown (1))) {
				hasMouseTouch = true;
			} else {
				VTouches = null;
			}
		}
		if (hasMouseTouch) {
			// Frames without a new press null the array above, so a fresh two-slot array is built
			// here each frame while mouse mode lasts.
			if (VTouches == null) {
				VTouches = new VTouch[2];
			}
			//ran in seperate if statements so you're able to create a virtual multitouch
			VTouches [0] = new VTouch ();
			VTouches [0].Position = Input.mousePosition;
			// Delta is taken against the last frame's position before that position is updated.
			VTouches [0].DeltaPosition = VTouches [0].Position - prevMousePos;
			VTouches [0].TouchIndex = 0;
			prevMousePos = VTouches [0].Position;
			VTouches [0].DeltaTime = Time.deltaTime;
			if (Input.GetMouseButtonDown (0)) {
				VTouches [0].Phase = TouchPhase.Began;
			}
			else if (Input.GetMouseButtonUp (0)) {
				VTouches [0].Phase = TouchPhase.Ended;
			}
			else if (VTouches [0].DeltaPosition != Vector2.zero) {
				VTouches [0].Phase = TouchPhase.Moved;
			}
			else {
				VTouches [0].Phase = TouchPhase.Stationary;
			}
			VTouches [1] = new VTouch ();
			VTouches [1].Position = Input.mousePosition;
			// This slot follows the same pointer but keeps its own previous position, so each
			// button gets its own delta.
			VTouches [1].DeltaPosition = VTouches [1].Position - prevSecondMousePos;
			VTouches [1].TouchIndex = 1;
			prevSecondMousePos = VTouches [1].Position;
			VTouches [1].DeltaTime = Time.deltaTime;
			if (Input.GetMouseButtonDown (1)) {
				VTouches [1].Phase = TouchPhase.Began;
			}
			else if (Input.GetMouseButtonUp (1)) {
				VTouches [1].Phase = TouchPhase.Ended;
			}
			else if (VTouches [1].DeltaPosition != Vector2.zero) {
				VTouches [1].Phase = TouchPhase.Moved;
			}
			else {
				VTouches [1].Phase = TouchPhase.Stationary;
			}
		}
		// Every test handler sees every touch before any main handler sees one, so test results
		// and Used flags are ready for the second pass.
		if (VTouches != null) {
			foreach (VTouch touch in VTouches) {
				// While InputBusy is set, only Ended and Canceled touches are passed on, so
				// handlers still see every release.
				if (InputBusy && touch.Phase != TouchPhase.Canceled && touch.Phase != TouchPhase.Ended) {
					continue;
				}
				//this checks if the virtualTouchTest event has anything. it signals the event that has methods (functions) with this
				//virtual touch class to perform virtualtouchTest with this virtual touch variable (the touch variable)
				if (VtTestCallback != null) {
					VtTestCallback (touch);
				}
			}
			//this is the same as VtTestCallback but for virtualTouchCallback. read the comments there extra explanation
			foreach (VTouch touch in VTouches) {
				if (InputBusy && touch.Phase != TouchPhase.Canceled && touch.Phase != TouchPhase.Ended) {
					continue;
				}
				if (VirtualTouchCallback != null && touch != null) {
					VirtualTouchCallback (touch);
				}
			}
		}
		//specific thing for mouse that resets when stuff unpress
		ResetMouseTouch ();
	}

	private Vector3 prevMousePos, prevSecondMousePos;
	private bool hasMouseTouch = false;

	private void ResetMouseTouch() {
		// Mouse mode ends on the first frame where neither button is held.
		if (hasMouseTouch && !Input.GetMouseButton (0) &&
			!Input.GetMouseButton (1)) {
			hasMouseTouch = false;
			VTouches = null;
		}
	}

	//here it creates the VirtualTouchHandler which has the script attached to it if there isn't one yet
	//and then it adds the methods to the two events virtualTouchCallback and virtualTouchTest. the + means one
	//function/method is attached to those events
	public static void AddDelegates(VirtualTouchInput newTouchTest, VirtualTouchInput newTouchCallback){
		if(_vtHandler == null)
		{
			// AddComponent runs Awake at once, which already records this handler.
			_vtHandler = new GameObject("VirtualTouchHandler").AddComponent<VirtualTouch>();
		}
		VtTestCallback += newTouchTest;
		VirtualTouchCallback += newTouchCallback;
	}

	//exact same except it removes them
	public static void RemoveDelegates(VirtualTouchInput newTouchTest, VirtualTouchInput newTouchCallback){
		VtTestCallback -= newTouchTest;
		VirtualTouchCallback -= newTouchCallback;
	}

	public static void ClearDelegates() {
		if (VtTestCallback != null) {
			// The invocation list is copied before removing, so every subscriber is removed
			// without changing the list being looped over.
			var testDelDestroyer = VtTestCallback.GetInvocationList();
			foreach (var d in testDelDestroyer) {
				VtTestCallback -= (VirtualTouchInput) d;
			}
		}
		if (VirtualTouchCallback != null) {
			var callbackDelDestroyer = VirtualTouchCallback.GetInvocationList();
			foreach (var d in callbackDelDestroyer) {
				VirtualTouchCallback -= (VirtualTouchInput) d;
			}
		}
	}

	//primitiv handler that makes it so theres only one virtual touch handler
	void Awake()
	{
		//if there's already a virtual touch handler then it'll just destroy this current one
		if (_vtHandler != null)
		{
			// Returning stops a duplicate from replacing the first handler.
			Destroy(gameObject);
			return;
		}
		_vtHandler = this;
		//makes it so when we get to a new scene it still stays
		DontDestroyOnLoad(gameObject);
	}
}
