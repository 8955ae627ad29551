/*
 * Runs a robot enemy whose sprite drifts in height and tilts at random while this object turns
 * toward the nearest other robot. It fires bursts of missiles on a timer. Start sets stats and
 * launches three loops: a random tilt, a height drift of the child sprite, and a once-per-second
 * target search. Update does nothing while planet.writing is true. Otherwise it applies song
 * boosts and rotates toward the target until within reach. It also starts a missile burst whenever
 * the attack timer passes its span, whether or not the target is in reach. At zero life it runs a
 * break sequence once that scatters parts and destroys itself and its life meter.
 */
using UnityEngine;
using System.Collections;

public class robot3 : enemyClass {

	private planetScript planet;
	private GameObject robot;
	public GameObject missile;
	private Vector2 hedPosition;
	private Coroutine vibrationCoroutine;
	private Coroutine keepMoveCoroutine;
	private Coroutine attackCoroutine;

	private GameObject target;
	private enemyClass targetScript;
	/// <summary>
	/// Unlike the head-attack robot, this list also holds tags robot4 and robot6.
	/// </summary>
	private int[] targetNumber = new int[] {1, 2, 4, 5, 6, 7};

	private float attackDeray;
	private float attackSpan = 2f;
	private float attackSpanValue = 5f;

	private bool isRight = true;
	private bool isAttack;
	private bool song;
	private bool once = true;

	void Start () {

		planet = GameObject.FindWithTag ("planet").GetComponent <planetScript> ();

		robot = this.transform.GetChild (0).gameObject;

		maxLife = 20f;
		life = maxLife;
		damageValue = 5;
		// Speed starts at zero, so after every facing change or arrival the robot accelerates from
		// rest.
		speed = 0f;
		maxSpeed = 1f;
		addSpeed = 1f;

		defaultSpeed = speed;

		vibrationCoroutine = StartCoroutine (vibration ());
		keepMoveCoroutine = StartCoroutine (keepMove ());
		StartCoroutine (keepTargetChoice ());

		lifeMeterSetup (0.9f);
	}

	/// <summary>
	/// Fires ten volleys 0.3 s apart, each with two missiles, so twenty missiles over about three
	/// seconds.
	/// </summary>
	IEnumerator attack () {

		int count = 0;

		while (count < 10) {
		
			int missileCount = 0;

			while (missileCount < 2) {
				GameObject missileObject = Instantiate (missile);
				missileObject.transform.SetParent (robot.transform);

				// The first missile of a volley spawns above at y 3.5 facing 90 degrees, and the
				// second spawns below at y -3.7 facing -90 degrees.
				missileObject.transform.localRotation = missileCount == 0 ? Quaternion.Euler (0f, 0f, 90f) : Quaternion.Euler (0f, 0f, -90f);

				float posX = robot.transform.localPosition.x;
				float posY = missileCount == 0 ? 3.5f : -3.7f;
				missileObject.transform.localPosition = new Vector2 (posX, posY);

				missileScript script = missileObject.GetComponent <missileScript> ();
				// The damage is fixed at launch, so a volley fired during the song carries the
				// tripled value.
				script.damageValueSetup (damageValue);
				script.me = robot;

				// The first missile is always random; the second aims at target unless target is
				// null, in which case it is random too.
				bool randomTarget = missileCount != 0 ? target == null ? true : false : true;

				if (randomTarget) {
					script.randomTarget = true;
				}
				else {
					script.target = target;
				}

				missileCount++;
			}

			yield return new WaitForSeconds (0.3f);
			count++;
		}
	}

	void stopAttack () {

		if (attackCoroutine != null) {
			// Stops further volleys only; missiles already spawned are separate objects and are
			// not touched here.
			StopCoroutine (attackCoroutine);
		}
	}

	void targetChoice () {

		GameObject target = null;
		float minValue = 360f;

		foreach (int number in targetNumber) {
			
			string tagName = "robot" + number;
			GameObject[] targets = GameObject.FindGameObjectsWithTag (tagName);
			
			foreach (GameObject candidate in targets) {
				
				if (candidate == this.gameObject)
					continue;
				
				float value;
				value = Mathf.DeltaAngle (this.transform.localEulerAngles.z, candidate.transform.localEulerAngles.z);
				value = Mathf.Abs (value) + candidate.GetComponent <enemyClass> ().rimitRange;
				
				if (value < minValue) {
					
					minValue = value;
					target = candidate;
				}
			}
		}

		if (target != null) {

			this.target = target;
			targetScript = this.target.GetComponent <enemyClass> ();
		}
	}

	IEnumerator keepTargetChoice () {
		
		while (true) {
	        
			yield return new WaitForSeconds (1f);
			targetChoice ();
		}
	}

	void Update () {
	
		if (planet.writing == true)
			return;

		lifeMeterDisplay (0f, 0.9f, robot);

		// Applies the threefold boost on each change of planet.song; damageValue goes 5 to 15, and
		// the attack base drops from 5 to 3 seconds.
		if (song != planet.song) {
			
			song = planet.song;
			if (song) {
				
				maxSpeed *= 3f;
				addSpeed *= 3f;
				damageValue *= 3;
				attackSpanValue = 3f;
			}
			else {
				
				maxSpeed /= 3f;
				addSpeed /= 3f;
				damageValue /= 3;
				attackSpanValue = 5f;
			}
		}

		if (life <= 0f) {
			if (once) {
				breakRobot ();
				once = false;

				StopCoroutine (vibrationCoroutine);
				// The height drift loop must also stop here, or it would keep moving the sprite
				// during the break sequence.
				StopCoroutine (keepMoveCoroutine);
				
				stopAttack ();
				
				StartCoroutine (breakRobot ());
			}
			return;
		}

		attackDeray += Time.deltaTime;
		
		if (target == null) {
			
			targetChoice ();
			stopAttack ();
		}
		else {
			
			float angle;
			angle = Mathf.DeltaAngle (target.transform.localEulerAngles.z, this.transform.localEulerAngles.z);
			
			if (angle < 0f) {
				if (isRight) {
				
					isRight = false;
					speed = defaultSpeed;
				}
			}
			else {
				if (!isRight) {
				
					isRight = true;
					speed = defaultSpeed;
				}
			}
			
			// Sign of the rotation step: -1 while facing right, 1 while facing left.
			int lr = isRight ? -1 : 1;

			// The attack timer is checked before the reach test, so bursts fire even while the
			// robot is still turning. The first burst comes after 2 s, and each later wait is
			// attackSpanValue plus random (1f).
			if (attackDeray > attackSpan) {
				
				attackCoroutine = StartCoroutine (attack ());
				attackDeray = 0f;
				attackSpan = attackSpanValue + random (1f);
			}

			if (isAttack) {
				
				// Reach is a quarter of the target's rimitRange plus this robot's own. With a
				// target rimitRange of 8 and its own of 2, that is 4 degrees. Inside it the robot
				// holds still.
				if (Mathf.Abs (angle) < targetScript.rimitRange / 4f + rimitRange) {
				}
				else {
					
					isAttack = false;
				}
			}
			else {
				
				this.transform.localRotation = Quaternion.Euler (0f, 0f, this.transform.localEulerAngles.z + speed * lr * Time.deltaTime);
				speed += addSpeed * Time.deltaTime;
				speed = speed > maxSpeed ? maxSpeed : speed;

				// On arrival, rotation stops and speed resets to defaultSpeed, which is zero.
				if (Mathf.Abs (angle) < targetScript.rimitRange / 4f + rimitRange) {

					isAttack = true;
					speed = defaultSpeed;
				}
			}
		}
	}

	IEnumerator breakRobot () {

		coloration (robot, 206, 206, 206, 255, 0.2f);

		yield return new WaitForSeconds (0.2f);

		robot.GetComponent <SpriteRenderer> ().sprite = cloud;
		robot.transform.localRotation = Quaternion.Euler (0f, 0f, 0f);
		// The sprite fades to alpha 0 over 1 s, which the later 1.2 s wait covers before
		// destruction.
		coloration (robot, 206, 206, 206, 0, 1f);

		dropParts ();

		yield return new WaitForSeconds (1.2f);

		Destroy (lifeMeter.gameObject);
		Destroy (this.gameObject);
	}

	void dropParts () {

		planetScript planet = GameObject.FindWithTag ("planet").GetComponent <planetScript> ();
		GameObject parts = Resources.Load <GameObject> ("Prefabs/enemy/dropParts");
		Transform group = GameObject.FindWithTag ("robotGroup").transform;
		
		// 6 to 8 parts, drawn from three rows of dropPartsSprites.
		int count = Random.Range (6, 9);
		int partsCount = 3;
		float[] heightRange = new float[] {-1f, 0.5f};
		float angleRange = 1f;
		
		while (count > 0) {
			
			int spriteIndex = Random.Range (0, 3 * partsCount);
			GameObject instance = Instantiate (parts);
			GameObject img = instance.transform.GetChild (0).gameObject;
			
			instance.transform.SetParent (group);
			instance.transform.localPosition = Vector2.zero;
			instance.transform.localScale = Vector2.one;
			
			img.transform.localPosition = new Vector2 (0f, robot.transform.localPosition.y + heightRange [0] + random (heightRange [1] - heightRange [0]));
			instance.transform.localRotation = Quaternion.Euler (0f, 0f, this.transform.localEulerAngles.z - angleRange + random (angleRange * 3 - angleRange));
			img.GetComponent <SpriteRenderer> ().sprite = planet.dropPartsSprites [spriteIndex / 3] [spriteIndex % 3];
			
			count--;
		}
	}

	IEnumerator vibration () {
		
		while (true) {
			
			if (planet.writing == true)
				yield return 0;
			else {
				
				// Every 0.5 s the sprite turns to -5f + random (10f) degrees over 0.4 s.
				localRotateTo (robot, -5f + random (10f), 0.4f);
				yield return new WaitForSeconds (0.5f);
			}
		}
	}

	IEnumerator keepMove () {
		
		while (true) {
			
			if (planet.writing == true)
				yield return 0;
			else {
				
				// Both steps draw a fresh height and duration, so the sprite moves between heights
				// near y 15.
				moveTo (robot, 0f, 15f + random (0.5f), 1f + random (0.5f));
				yield return new WaitForSeconds (2f + random (1f));
				
				moveTo (robot, 0f, 15f + random (0.5f), 1f + random (0.5f));
				yield return new WaitForSeconds (2f + random (1f));
			}
		}
	}
}
