using UnityEngine;

public class ShelfPlaneScript : MonoBehaviour
{
	private GameObject shelfCOG; //Shelf Centre of Gravity

	// Use this for initialization
	void Awake()
	{
		shelfCOG=GameObject.Find("ShelfCOG");
	}
	
	// Update is called once per frame
	void Update()
	{
		//This check ensures the shelf plane stays under the Jack character so we can see their reflection in it so long as the the floating up and down of the shelf stays within the bounds specified.

		//Vertical lower limit for the plane's Y axis position. If this is too small, it will fall below Jack's feet.
		if(transform.position.y-shelfCOG.transform.position.y<-1.08f)
		{
			// The band from -1.08 to 6.42 is exactly 7.5 wide, so a 7.5 step lands back inside it.
			// At -1.1 the plane moves to 6.4, just under the upper limit.
			transform.position=new Vector3(transform.position.x,transform.position.y+7.5f,transform.position.z);
		}

		//Vertical distance to ShelfCOG, this time to stop the Shelf Plane going over Jack's head on his Y axis
		if(transform.position.y-shelfCOG.transform.position.y>6.42f)
		{
			transform.position=new Vector3(transform.position.x,transform.position.y-7.5f,transform.position.z);
		}
	}
}
