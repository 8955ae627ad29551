/*
 * Drives a robot enemy that turns toward the nearest other robot by changing its own z angle and
 * hits it with its head. Start reads the child objects, sets stats, and runs a shake loop and a
 * once-per-second target search. Update does nothing while planet.writing is true. Otherwise it
 * mirrors planet.song into boosted stats, flips the sprite to face the target, and rotates until
 * within reach. It then starts the attack coroutine on a timer. When life reaches zero, Update
 * runs the break sequence once, which swaps in the cloud sprite, scatters parts and destroys the
 * robot and its life meter.
 */
using UnityEngine;
using System.Collections;

public class robot2 : enemyClass {

	private planetScript planet;
	private GameObject robot;
	private GameObject hed;
	private Vector2 hedPosition;
	private Coroutine vibrationCoroutine;
	private Coroutine attackCoroutine;

	private GameObject target;
	private enemyClass targetScript;
	/// <summary>
	/// Suffixes of the "robot" + number tags searched by targetChoice; a robot whose tag is not
	/// listed here is never chosen.
	/// </summary>
	private int[] targetNumber = new int[] {1, 2, 5, 7};

	/// <summary>
	/// Seconds since the last attack started; an attack begins once this exceeds attackSpan, whose
	/// base attackSpanValue is 3.5 normally and 2 during the song.
	/// </summary>
	private float attackDeray;
	private float attackSpan = 2f;
	private float attackSpanValue = 3.5f;

	private bool isRight = true;
	private bool isAttack;
	private bool song;
	/// <summary>
	/// Guards the death handling in Update so it runs a single time even though life stays at or
	/// below zero every later frame.
	/// </summary>
	private bool once = true;

	void Start () {

		planet = GameObject.FindWithTag ("planet").GetComponent <planetScript> ();

		robot = this.transform.GetChild (0).gameObject;
		hed = robot.transform.GetChild (0).gameObject;
		// Rest position of the head, used by attack and stopAttack to pull the head back.
		hedPosition = hed.transform.localPosition;

		maxLife = 20f;
		life = maxLife;
		damageValue = 10;
		speed = 1f;
		maxSpeed = 2f;
		addSpeed = 4f;

		// Speed restored whenever the facing flips or an attack begins, so the robot accelerates
		// again from this value.
		defaultSpeed = speed;

		defaultScale = robot.transform.localScale.x;

		vibrationCoroutine = StartCoroutine (vibration ());

		StartCoroutine (keepTargetChoice ());

		lifeMeterSetup (1f);
	}

	IEnumerator attack () {

		// The head slides out to x 1.33 over 1 s, snaps back in 0.02 s, the body tilts, and only
		// then is damage dealt, about 1.22 s after the start; stopping the coroutine earlier deals
		// none.
		moveTo (hed, 1.33f, hedPosition.y, 1f);
		yield return new WaitForSeconds (1.2f);
		moveTo (hed, hedPosition.x, hedPosition.y, 0.02f);
		yield return new WaitForSeconds (0.02f);

		rotateBy (this.gameObject, -0.05f, 0.2f);

		// Uses whatever targetScript holds at this moment, which targetChoice may have replaced
		// during the wait.
		targetScript.life -= damageValue;
	}

	void stopAttack () {

		if (attackCoroutine != null) {
			StopCoroutine (attackCoroutine);
			// Eases the head back over 1 s, since a stopped attack may leave it pushed out.
			moveTo (hed, hedPosition.x, hedPosition.y, 1f);
		}
	}

	/// <summary>
	/// Scores each tagged robot except itself as the absolute shortest angle difference plus its
	/// rimitRange, and keeps the lowest score under 360. For example, a robot 30 degrees away with
	/// rimitRange 5 scores 35 and beats one 20 degrees away with rimitRange 20, which scores 40. If
	/// none is found, the target fields keep their previous values.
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

	IEnumerator keepTargetChoice () {

		while (true) {
			
			// Waits before searching, so the first timed search runs one second after Start;
			// Update also searches every frame while target is null.
			yield return new WaitForSeconds (1f);
			targetChoice ();
		}
	}

	void Update () {

		if (planet.writing == true)
			return;

		lifeMeterDisplay (0f, 1.3f, robot);

		// Acts only when the song state changes, so the threefold boost is applied once and undone
		// once; damageValue goes 10 to 30 and back to 10.
		if (song != planet.song) {

			song = planet.song;
			if (song) {

				maxSpeed *= 3f;
				addSpeed *= 3f;
				damageValue *= 3;
				attackSpanValue = 2f;
			}
			else {
				
				maxSpeed /= 3f;
				addSpeed /= 3f;
				damageValue /= 3;
				attackSpanValue = 3.5f;
			}
		}

		if (life <= 0f) {
			if (once) {
				breakRobot ();
				once = false;

				StopCoroutine (vibrationCoroutine);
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
			// Shortest signed difference, self minus target, in -180 to 180. With self at 10 and
			// target at 40 it is -30, so isRight becomes false, lr becomes 1 and z increases
			// toward the target.
			angle = Mathf.DeltaAngle (target.transform.localEulerAngles.z, this.transform.localEulerAngles.z);

			if (angle < 0f) {
				if (isRight) {
				
					robot.transform.localScale = new Vector2 (-defaultScale, defaultScale);
					isRight = false;
					speed = defaultSpeed;
				}
			}
			else {
				if (!isRight) {
				
					robot.transform.localScale = new Vector2 (defaultScale, defaultScale);
					isRight = true;
					speed = defaultSpeed;
				}
			}

			// Sign of the rotation step: -1 while facing right, 1 while facing left.
			int lr = isRight ? -1 : 1;

			if (isAttack) {

				// The attack zone is one degree wider than the reach used to start attacking, so
				// small drift does not cancel the attack.
				if (Mathf.Abs (angle) < targetScript.rimitRange + rimitRange + 1f) {

					if (attackDeray > attackSpan) {
					
						attackCoroutine = StartCoroutine (attack ());
						attackDeray = 0f;
						// Each new wait is attackSpanValue plus random (1f), for example 3.5 plus
						// that amount outside the song.
						attackSpan = attackSpanValue + random (1f);
					}

					// Inside the tighter reach it keeps creeping toward the target at a quarter of
					// the current speed.
					if (Mathf.Abs (angle) < targetScript.rimitRange + rimitRange) {
						this.transform.localRotation = Quaternion.Euler (0f, 0f, this.transform.localEulerAngles.z + speed / 4f * (-lr) * Time.deltaTime);
					}
				}
				else {
				
					stopAttack ();
					isAttack = false;
				}
			}
			else {

				// Approach step: rotates by speed degrees per second, then accelerates by addSpeed
				// per second up to maxSpeed. Starting at 1 with addSpeed 4, speed reaches the cap
				// of 2 after 0.25 s.
				this.transform.localRotation = Quaternion.Euler (0f, 0f, this.transform.localEulerAngles.z + speed * lr * Time.deltaTime);
				speed += addSpeed * Time.deltaTime;
				speed = speed > maxSpeed ? maxSpeed : speed;

				if (Mathf.Abs (angle) < targetScript.rimitRange + rimitRange) {
					
					isAttack = true;
					speed = defaultSpeed;
				}
			}
		}
		
	}

	IEnumerator breakRobot () {

		// Both the body and the head turn grey over 0.2 s before the sprite swap.
		coloration (robot, 206, 206, 206, 255, 0.2f);
		coloration (hed, 206, 206, 206, 255, 0.2f);

		yield return new WaitForSeconds (0.2f);

		robot.GetComponent <SpriteRenderer> ().sprite = cloud;
		robot.transform.localRotation = Quaternion.Euler (0f, 0f, 0f);
		moveBy (robot, 0f, -0.1f, 0f);

		fadeSprite (hed, 0f, 0f, 1f, false);

		coloration (robot, 206, 206, 206, 0, 1f);

		dropParts ();

		yield return new WaitForSeconds (1.2f);

		// The life meter is destroyed on its own, separately from this object.
		Destroy (lifeMeter.gameObject);
		Destroy (this.gameObject);
	}

	void dropParts () {

		planetScript planet = GameObject.FindWithTag ("planet").GetComponent <planetScript> ();
		GameObject parts = Resources.Load <GameObject> ("Prefabs/enemy/dropParts");
		Transform group = GameObject.FindWithTag ("robotGroup").transform;

		// 4 to 6 parts, because the upper bound of Random.Range on ints is exclusive. spriteIndex
		// picks a row spriteIndex/3 among partsCount rows and a column spriteIndex%3.
		int count = Random.Range (4, 7);
		int partsCount = 2;
		float[] heightRange = new float[] {0f, 2f};
		float angleRange = 1.5f;

		while (count > 0) {

			int spriteIndex = Random.Range (0, 3 * partsCount);
			GameObject instance = Instantiate (parts);
			GameObject img = instance.transform.GetChild (0).gameObject;

			instance.transform.SetParent (group);
			instance.transform.localPosition = Vector2.zero;
			instance.transform.localScale = Vector2.one;

			// Each part sits at the robot's height plus an offset drawn from heightRange.
			img.transform.localPosition = new Vector2 (0f, robot.transform.localPosition.y + heightRange [0] + random (heightRange [1] - heightRange [0]));
			instance.transform.localRotation = Quaternion.Euler (0f, 0f, this.transform.localEulerAngles.z - angleRange + random (angleRange * 3 - angleRange));
			img.GetComponent <SpriteRenderer> ().sprite = planet.dropPartsSprites [spriteIndex / 3] [spriteIndex % 3];

			count--;
		}
	}

	IEnumerator vibration () {
	
		int direction = 0;

		float moveLevel = 0.008f;
		float duration = 0.05f;

		while (true) {
			
			// While planet.writing is true this yields every frame, so the shaking pauses without
			// ending the loop.
			if (planet.writing == true)
				yield return 0;
			else {

				direction = Random.Range (0, 4);

				// One of four directions, each undone after 0.05 s.
				Vector2 offset = direction == 0 ? new Vector2 (moveLevel, 0f) : direction == 1 ? new Vector2 (-moveLevel, 0f) : direction == 2 ? new Vector2 (0f, moveLevel) : new Vector2 (0f, -moveLevel);

				moveBy (robot, offset.x, offset.y, duration);
				yield return new WaitForSeconds (duration);

				moveBy (robot, -offset.x, -offset.y, duration);
				yield return new WaitForSeconds (duration);
			}
		}
	}
}
