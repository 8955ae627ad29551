/*
 * Lets the player drag near the top of the view to spin the planet about z between 60 and 120
 * degrees, and a flick keeps it turning with decaying inertia. This object follows the pointer, so
 * a low press can collect dropped parts. Input is handled only while planet.condition is 1, and
 * the robot UI group is turned to match the planet every such frame.
 */
using UnityEngine;

public class clickCircleScript : MonoBehaviour {

	private planetScript planet;
	private GameObject robotUiGroup;
	private float posX;
	private bool high = false;
	private bool inertiaPlus = false;
	private bool inertia = false;
	private float inertiaForce;

	// Use this for initialization
	void Start () {
		planet = GameObject.FindWithTag ("planet").GetComponent<planetScript>();
		robotUiGroup = GameObject.FindWithTag ("Respawn");

	}
	
	// Update is called once per frame
	void Update () {
		if(planet.condition != 1){
			return;
		}

		if (Input.GetMouseButtonDown (0) || isTouch() == TouchPhase.Began) {
			this.transform.position = Camera.main.ScreenToWorldPoint (Input.mousePosition);


			// Presses above local y 13 start a rotation drag; lower presses only move this object
			// so its collider can touch parts.
			if(this.transform.localPosition.y > 13)
			{
				this.high = true;
				this.posX = this.transform.localPosition.x;
			}
			else
			{
				this.high = false;
			}
		}

		if(Input.GetMouseButton (0) || isTouch() == TouchPhase.Moved){

			this.transform.position = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			if(this.high){
				if(this.posX != this.transform.localPosition.x){
				Vector3 planetAngles = planet.transform.localEulerAngles;
				// Each unit dragged right turns the planet 5 degrees back, and a step that would
				// leave 60 to 120 degrees is dropped.
				float rotationStep = -5 * (this.transform.localPosition.x - this.posX);
				if (Mathf.Abs ((planetAngles.z + rotationStep) - 90) <= 30) {
					planet.transform.localRotation = Quaternion.Euler (0, 0, planetAngles.z + rotationStep);
				}
				this.posX = this.transform.localPosition.x;
				}
			}


		}

		if(Input.GetMouseButtonUp (0) || isTouch() == TouchPhase.Ended){

			this.transform.position = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			if(this.high)
			{
				// Turns the last frame's step into degrees per second, e.g. a 0.4 unit move over
				// 0.02 s gives -100.
				this.inertiaForce = (-5 * (this.transform.localPosition.x - this.posX)) / Time.deltaTime;
				this.inertia = true;
				if(this.inertiaForce > 0)
				{
					this.inertiaPlus = true;
				}
				else
				{
					this.inertiaPlus = false;
				}
				this.high = false;
			}

			
			this.transform.localPosition = new Vector2(0,30);
		}

		if(this.inertia){
			Vector3 planetAngles = planet.transform.localEulerAngles;
			float newAngle = planetAngles.z + (this.inertiaForce * Time.deltaTime);
			if (Mathf.Abs (newAngle - 90) <= 30) {
				planet.transform.localRotation = Quaternion.Euler (0, 0, newAngle);
			} else {
				int edgeOffset = (0 > (newAngle - 90)) ? -30 : 30 ;
				planet.rotateTo (planet.gameObject, edgeOffset + 90 , 0.1f,null);
				this.inertia = false;
			}

			float gensui = 20;

			// Speed moves 20 toward zero each frame, so 200 lasts 10 frames before the sign check
			// stops it.
			this.inertiaForce += (this.inertiaPlus) ? -gensui : gensui;

			if((this.inertiaForce > 0) != this.inertiaPlus)
			{
				this.inertia = false;
			}
		}

		this.robotUiGroup.transform.localRotation = Quaternion.Euler(0, 0, this.planet.transform.localEulerAngles.z - 90);
	}

	TouchPhase isTouch()
	{
		if(Input.touchCount > 0)
		{
			return Input.GetTouch(0).phase;
		}
		// Canceled stands for no touch, so none of the phase checks above match.
		return TouchPhase.Canceled;
	}

	void OnTriggerEnter2D(Collider2D col){
		if (this.high) {
			return;
		}

		if (col.tag == "dropParts") {
			col.gameObject.GetComponentInParent<dropPartsScript> ().getParts ();
		}
	}
}
