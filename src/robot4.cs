/*
 * Runs a robot enemy with a beam child that grows and pulses during an attack and shrinks when
 * idle. Start finds the "robot_4" child and takes its first child as the beam. It hands the robot
 * object to robot4Beam as me so the beam skips it, sets stats, and collapses the beam to 0.01
 * scale at once. Update does nothing while planet.writing is true. Otherwise it passes song boosts
 * to the beam's damage, rotates toward the nearest other robot until within reach, and triggers an
 * attack on a long timer. At zero life it runs the break sequence once.
 */
using UnityEngine;
using System.Collections;

public class robot4 : enemyClass {

	private planetScript planet;
	private GameObject robot;
	private GameObject beam;
	private enemyClass beamScript;
	private Coroutine vibrationCoroutine;
	private Coroutine keepMoveCoroutine;
	private Coroutine attackCoroutine;
	
	private GameObject target;
	private enemyClass targetScript;
	private int[] targetNumber = new int[] {1, 2, 3, 5, 6, 7};
	
	private float attackDeray;
	private float attackSpan = 2f;

	private bool isRight = true;
	private bool isAttack;
	private bool song;
	private bool once = true;

	void Start () {

		planet = GameObject.FindWithTag ("planet").GetComponent <planetScript> ();
		
		robot = this.transform.FindChild ("robot_4").gameObject;
		beam = robot.transform.GetChild (0).gameObject;
		// Damage is dealt by the beam's own script, so song changes must write to it rather than
		// to this robot.
		beamScript = beam.GetComponentInChildren <enemyClass> ();

		this.GetComponentInChildren <robot4Beam>().me = robot;

		maxLife = 50f;
		life = maxLife;
		damageValue = 3;
		speed = 0f;
		maxSpeed = 1.5f;
		addSpeed = 0.5f;

		defaultSpeed = speed;

		lifeMeterSetup (1.5f);
		// A duration of 0 makes the beam start collapsed before the first attack.
		scaleTo (beam, 0.01f, 0.01f, 0f);

		StartCoroutine (keepTargetChoice ());
	}

	IEnumerator attack () {

		// The beam grows to 2.5 over 0.3 s and holds for 1 s. It then makes ten pulses, each to
		// scale 2f + random (0.5f) over 0.8f + random (0.4f) seconds, and finally shrinks over 1
		// s.
		scaleTo (beam, 2.5f, 2.5f, 0.3f);
		yield return new WaitForSeconds (1f);

		for (int count = 0; count < 10; count++) {
			
			float duration = 0.8f + random (0.4f);
			float scale = 2f + random (0.5f);

			scaleTo (beam, scale, scale, duration);
			yield return new WaitForSeconds (duration);
		}

		scaleTo (beam, 0.01f, 0.01f, 1f);
	}
	
	void stopAttack () {
		
		if (attackCoroutine != null) {
			StopCoroutine (attackCoroutine);
			// An interrupted attack shrinks the beam more slowly, over 2 s.
			scaleTo (beam, 0.01f, 0.01f, 2f);
		}
	}

	IEnumerator keepTargetChoice () {
		
		while (true) {
			
			yield return new WaitForSeconds (1f);
			targetChoice ();
		}
	}

	/// <summary>
	/// Picks the other robot with the lowest absolute angle difference plus rimitRange, below 360;
	/// if none is found the target fields keep their previous values.
	/// </summary>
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

	void Update () {

		if (planet.writing == true)
			return;
		
		lifeMeterDisplay (0f, 0.7f, robot);
		
		// Only the beam's damage changes, set from this robot's own damageValue of 3. That gives 9
		// during the song and 3 afterwards.
		if (song != planet.song) {
			
			song = planet.song;
			if (song) {
				
				maxSpeed *= 3f;
				addSpeed *= 3f;
				beamScript.damageValue = damageValue * 3;
			}
			else {
				
				maxSpeed /= 3f;
				addSpeed /= 3f;
				beamScript.damageValue = damageValue;
			}
		}

		if (life <= 0f) {
			if (once) {
				breakRobot ();
				once = false;

				stopAttack ();
				
				StartCoroutine (breakRobot ());
			}
			return;
		}
		
		// Counts time since the last attack started; the first attack comes 2 s in.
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
			
			if (attackDeray > attackSpan) {
				
				attackCoroutine = StartCoroutine (attack ());
				attackDeray = 0f;
				// Later attacks wait 14 seconds plus random (3f), much longer than the other
				// robots.
				attackSpan = 14f + random (3f);
			}
			
			if (isAttack) {
				
				// Reach is a quarter of the target's rimitRange plus this robot's own; inside it
				// the robot holds still.
				if (Mathf.Abs (angle) < targetScript.rimitRange / 4f + rimitRange) {
				}
				else {
					
					isAttack = false;
				}
			}
			else {
				
				// Rotates by speed degrees per second and accelerates by addSpeed per second up to
				// maxSpeed; from zero with addSpeed 0.5 it reaches 1.5 after 3 s.
				this.transform.localRotation = Quaternion.Euler (0f, 0f, this.transform.localEulerAngles.z + speed * lr * Time.deltaTime);
				speed += addSpeed * Time.deltaTime;
				speed = speed > maxSpeed ? maxSpeed : speed;
				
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
		
		// 10 to 19 parts, because the upper bound is exclusive, drawn from four rows of
		// dropPartsSprites.
		int count = Random.Range (10, 20);
		int partsCount = 4;
		float[] heightRange = new float[] {-1f, 2f};
		float angleRange = 2.5f;
		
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
				
				moveTo (robot, 0f, 15f + random (0.5f), 1f + random (0.5f));
				yield return new WaitForSeconds (2f + random (1f));
				
				moveTo (robot, 0f, 15f + random (0.5f), 1f + random (0.5f));
				yield return new WaitForSeconds (2f + random (1f));
			}
		}
	}
}
