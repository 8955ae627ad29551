/*
 * A homing missile that attaches itself to the planet, speeds up along its facing, steers toward a
 * robot, leaves a smoke trail and explodes on contact or after four seconds. Start sets the motion
 * values and launches the homing and timeout coroutines, and Update moves the missile and makes
 * smoke. Every loop returns early while planet.writing is set, so motion and timers freeze
 * together. The explosion clears run, which stops movement, steering and smoke.
 */
using System.Collections;
using UnityEngine;

public class missileScript : enemyClass {
	public Sprite smoke;
	public GameObject smokeObject;
	public bool randomTarget;

	Coroutine attackCoroutine;

	[System.NonSerialized]
	public GameObject me;
	[System.NonSerialized]
	public GameObject target;
	[System.NonSerialized]
	public float homingTime = 1f;

	planetScript planet;
	bool once = true;
	bool smokeUpdate = true;
	bool run = true;

	void Start() {
		if (randomTarget) {
			targetSearch();
		}

		planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();
		transform.parent = planet.transform;

		// The negative x scale mirrors the sprite horizontally.
		transform.localScale = new Vector2(-0.08f, 0.08f);

		speed = 0.2f;
		maxSpeed = 1.5f;
		addSpeed = 0.03f;

		life = 1f;
		maxLife = 1f;

		StartCoroutine(homing(homingTime));
		StartCoroutine(suicide());
	}

	void Update() {
		if (!run) return;
		if (planet.writing)
			return;

		// Speed grows by addSpeed per frame plus the frame time, so at 60 fps about 0.047 per
		// frame, up to maxSpeed.
		speed += addSpeed + Time.deltaTime;
		speed = (speed > maxSpeed) ? maxSpeed : speed;

		// 이동
		float x = speed * Mathf.Cos(transform.localEulerAngles.z * Mathf.PI / 180);
		float y = speed * Mathf.Sin(transform.localEulerAngles.z * Mathf.PI / 180);
		// The heading is the local z angle in degrees, so at 90 degrees and speed 1.5 the missile
		// moves straight up 1.5 planet-local units per second.
		transform.localPosition = new Vector2(transform.localPosition.x + x * Time.deltaTime, transform.localPosition.y + y * Time.deltaTime);

		// The first frame always makes a puff. If that frame took under 0.025 s, smokeLine takes
		// over on a timer, otherwise Update keeps making one puff per frame.
		if (smokeUpdate) {
			smokeCreate();
			if (Time.deltaTime < 0.025f) {
				smokeUpdate = false;
				StartCoroutine(smokeLine());
			}
		}
	}

	public void damageValueSetup(int value) {
		damageValue = value;
	}

	void targetSearch() {
		GameObject[] targets = GameObject.FindGameObjectsWithTag("robot");

		int i = 0;
		// Starts at a random index and walks forward, wrapping to 0, skipping me. With three
		// robots where index 2 is me, a start of 2 moves to 0. With no other robot, target is left
		// unchanged.
		int randomNumber = Random.Range(0, targets.Length);
		for (; i < targets.Length; i++) {
			if (targets[randomNumber] != me) {
				target = targets[randomNumber];
				break;
			} else {
				randomNumber++;
				randomNumber = (targets.Length == randomNumber) ? 0 : randomNumber;
			}
		}
	}

	IEnumerator homing(float homingTime) {
		float straightTime = 0f;
		float curveValue = 110 + random(20); // 각도/초 (커브율)

		while (run) {
			if (planet.writing) {
				yield return 0;
				continue;
			}

			// A lost random-target missile searches again on the next frame, while any other
			// missile stops steering and keeps flying straight.
			if (target == null) {
				if (randomTarget) {
					targetSearch();
					yield return 0;
					continue;
				} else {
					break;
				}
			}

			// 원하는 각도
			Vector3 targetPos = target.transform.position;
			// Angle from the missile to the target in world space, in degrees.
			var rad = Mathf.Atan2(targetPos.y - transform.position.y, target.transform.position.x - transform.position.x);
			var angle = rad * 180 / 3.141592f;

			// 현재 각도
			var now = transform.eulerAngles.z;

			// 현재 각도 - 원하는 각도
			var deltaAngle = Mathf.DeltaAngle(now, angle);

			// 다음 각도
			var next = transform.eulerAngles.z;

			// 만약 아직 2도 이상 차이가 난다면
			if (Mathf.Abs(deltaAngle) > 2f) {
				// 곡선으로 돌기 시작하면
				if (deltaAngle > 0f) {
					// Turning is capped at curveValue degrees per second toward the shorter side,
					// and it stops once within 2 degrees.
					next += curveValue * Time.deltaTime;
				} else {
					next -= curveValue * Time.deltaTime;
				}
				transform.rotation = Quaternion.Euler(0, 0, next);

				straightTime = 0;
			} else {
				// After 0.1 s of straight flight it swerves toward a random nearby angle over 0.3
				// s, then pauses steering for 0.5 s.
				if (straightTime > 0.1f) {
					float randomAngle = transform.eulerAngles.z - 13 + random(26);
					rotateTo(gameObject, randomAngle, 0.3f);

					straightTime = 0;
					yield return new WaitForSeconds(0.5f);
				}
				straightTime += Time.deltaTime;
			}
		 	yield return 0;
		}
	} 

	void OnTriggerEnter2D(Collider2D col) {
		// Clearing once in explosion makes only the first hit deal damage. Later contacts are
		// ignored.
		if (!once) return;
		if (col.tag == "robot") {
			if (col.gameObject == me)
				return;

			StartCoroutine(explosion());
			col.GetComponentInParent<enemyClass>().life -= damageValue;

		} else if (col.tag == "planet") {
			StartCoroutine(explosion());
		}
		
	}

	IEnumerator smokeLine() {
		while (run) {
			if (planet.writing) {
				yield return 0;
				continue;
			}

			smokeCreate();
			if (Time.deltaTime < 0.025f) {
				yield return new WaitForSeconds(0.025f);
			} else {
				yield return 0;
			}
		}
	}

	void smokeCreate() {
		GameObject smoke = Instantiate(smokeObject);
		smoke.transform.parent = transform;
		smoke.transform.localPosition = new Vector2(3.55f, 0);
		smoke.transform.localRotation = Quaternion.Euler(0, 0, 0);
		float size = 0.1f + 0.2f * Random.Range(0, 1001) / 1000;
		size = 0.2f;
		smoke.transform.localScale = new Vector2(size, size);

		// Moving the puff to the planet leaves it where it was dropped instead of following the
		// missile.
		smoke.transform.parent = GameObject.FindWithTag("planet").transform;
		GameObject.FindWithTag("planet").GetComponent<planetScript>().fadeSprite(smoke, 1f, 0f, 0.3f, true);
	}

	IEnumerator explosion() {
		once = false;
		yield return new WaitForSeconds(random(0.05f));

		GetComponent<SpriteRenderer>().sprite = smoke;
		fadeSprite(gameObject, 1f, 0f, 0.5f, true);
		run = false;
	}

	IEnumerator suicide() {
		float time =0f;
		// Only unpaused frames add to the four-second lifetime.
		while(time < 4f) {
			if (planet.writing) {
				yield return 0;
				continue;
			}

			time += Time.deltaTime;
			yield return 0;
		}

		StartCoroutine(explosion());
	}
}
