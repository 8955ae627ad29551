/*
 * Drives an enemy that turns around the planet toward another robot, butts it with its head when
 * in reach, and fires missile volleys on a timer. Each frame, Update does the steering and timing,
 * while the vibration and keepTargetChoice coroutines run alongside. Update and both looping
 * coroutines pause while planet.writing is set. When life reaches zero, Update stops the shake
 * once and starts breakRobot, which scatters drop parts and destroys the object. Speed,
 * acceleration and damage are tripled while planet.song is on, and divided back when it turns off.
 */
using UnityEngine;
using System.Collections;

public class robot5 : enemyClass {

	private planetScript planet;

	//cloneに載せる
	private GameObject robot;
	
	private GameObject hed;
	
	public GameObject missile;
	
	private Coroutine vibrationCoroutine;
	
	private GameObject target;
	private enemyClass targetScript;
	//回転の方向
	private bool isRight;
	
	//攻撃中かのフラグ
	private bool isAttack;

	//serif enterSong
	private bool song;
	
	/// <summary>
	/// Suffixes for the tags that targetChoice searches, giving robot1, robot2, robot5 and robot7.
	/// </summary>
	private int[] targetNumber = new int[]{1, 2, 5, 7};
	
	//一度だけ分解を開始するためのフラグ
	private bool once = true;
	
	/// <summary>
	/// Elapsed-time counters paired with attackSpan by index. Slot 0 times the head strike and slot
	/// 1 the missile volley. Update resets a slot to zero each time that attack starts.
	/// </summary>
	private float[] attackDeray = new float[2];
	
	//弾丸を出す感覚
	private float[] attackSpan = new float[]{0.1f, 3.5f};
	
	/// <summary>
	/// Base interval for the volley timer. Update sets it to 1.5 while the song plays and to 3.5
	/// otherwise. Each volley sets attackSpan[1] to this value plus random(1f).
	/// </summary>
	private float attackSpanValue = 3.5f;

	// Use this for initialization
	void Start () {
		
		planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();

		// Relies on the body being the first child, and the head being the first child of the
		// body's first child.
		robot = transform.GetChild(0).gameObject;
		hed = robot.transform.GetChild(0).GetChild(0).gameObject;
		
		//体力
		this.maxLife = 300f;
		life = maxLife;
		
		//ダメージ値
		damageValue = 4;
		
		speed = 1f;
		maxSpeed = 2f;
		addSpeed = 4f;
		
		defaultSpeed = speed;
		
		// Stored unsigned, so the facing flip in Update can write +defaultScale or -defaultScale
		// on x without compounding.
		defaultScale = robot.transform.localScale.x;
		
		// Kept so the shake can be stopped when the robot breaks. keepTargetChoice is not kept and
		// runs until the object is destroyed.
		vibrationCoroutine = StartCoroutine(vibration());
		StartCoroutine(keepTargetChoice());
		
		lifeMeterSetup(0.4f);
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(planet.writing){
			return;
		}
		
		lifeMeterDisplay(0f, 0.8f, robot);

		// Acts only when planet.song changes, so each switch applies the factor once. For example,
		// maxSpeed 2 becomes 6 when the song starts and returns to 2 when it ends.
		if(song != planet.song){
			song = planet.song;
			if(song){
				maxSpeed *= 3f;
				addSpeed *= 3f;
				damageValue *= 3;
				
				attackSpanValue = 1.5f;
			}else{
				maxSpeed /= 3f;
				addSpeed /= 3f;
				damageValue /= 3;
				
				attackSpanValue = 3.5f;
			}
		}

		// The once flag stops breakRobot from starting again on later frames, while the death
		// sequence plays and life stays at or below zero.
		if(life <= 0){
			if(once){
				once = false;

				StopCoroutine(vibrationCoroutine);
				StartCoroutine(breakRobot());
			}
		}else{
			
			
			attackDeray[0] += Time.deltaTime;
			attackDeray[1] += Time.deltaTime;
			
			// With no target, the volley still fires on its timer, but only when more than one
			// object is tagged robot.
			if(target == null){
				targetChoice();
				
				if(attackDeray[1] > attackSpan[1] && GameObject.FindGameObjectsWithTag("robot").Length > 1){
					StartCoroutine(attack2());
					attackDeray[1] = 0f;
					attackSpan[1] = attackSpanValue + random(1f);
				}
			}else{
				// Signed shortest gap in degrees from the target to this robot, between -180 and
				// 180. Its sign decides facing, and its size feeds the reach checks.
				float angle = Mathf.DeltaAngle(target.transform.localEulerAngles.z, transform.localEulerAngles.z);
				
				// A change of side mirrors the body through the sign of the x scale and resets
				// speed to defaultSpeed, so acceleration restarts after each turn.
				if(angle < 0){
					if(isRight){
						robot.transform.localScale = new Vector2(defaultScale, defaultScale);
						isRight = false;
						speed = defaultSpeed;
					}
				}else{
					if(!isRight){
						robot.transform.localScale = new Vector2(-defaultScale, defaultScale);
						isRight = true;
						speed = defaultSpeed;
					}
				}
				
				// plusMinus is -1 when facing right, so chasing rotates toward negative z.
				int plusMinus = (isRight)? -1: 1;
				
				if(attackDeray[1] > attackSpan[1]){
					StartCoroutine(attack2());
					attackDeray[1] = 0f;
					attackSpan[1] = attackSpanValue + random(1f);
				}
				
				if(isAttack){
					// While attacking, the robot strikes as long as it stays within the combined
					// reach plus a 1-degree margin. Inside the bare reach it also moves at a
					// quarter of speed in the reverse sign. Once past the margin it goes back to
					// chasing.
					if(Mathf.Abs(angle) < targetScript.rimitRange + this.rimitRange + 1f){
						if(attackDeray[0] > attackSpan[0]){
							StartCoroutine(attack());
							attackDeray[0] = 0f;
						}
						if(Mathf.Abs(angle) < targetScript.rimitRange + this.rimitRange){
							transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + speed/4 * -plusMinus * Time.deltaTime);
						}
					}else{
						isAttack = false;
					}
				}else{
					// Chasing adds speed times deltaTime degrees, then raises speed by addSpeed
					// per second up to maxSpeed. From 1 at 4 per second, the cap of 2 is reached
					// after a quarter second. Entering reach resets speed and switches to attack
					// mode.
					transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + speed * plusMinus * Time.deltaTime);
					speed += addSpeed * Time.deltaTime;
					speed = (speed > maxSpeed) ? maxSpeed : speed;
					
					if(Mathf.Abs(angle) < targetScript.rimitRange + this.rimitRange){
						isAttack = true;
						speed = this.defaultSpeed;
						
					}
				}
			}
		}
	}
	
	//バネのようにして攻撃してくる
	IEnumerator attack(){
		
		float duration = 0.04f;
		// The head moves 0.32 down and back in two 0.04 s legs. Damage is applied after the first
		// leg, to whatever targetScript holds when the coroutine resumes.
		moveTo(hed, 0f, -0.32f, duration);
		
		yield return new WaitForSeconds(duration);
		
		moveTo(hed, 0f, 0f, duration);
		
		targetScript.life -= damageValue;
	}
	
	/// <summary>
	/// Spawns 20 missiles 0.05 s apart, about one second in all. Each is parented to this robot at
	/// a fixed local pose, carries three times damageValue, has the body passed as me, and is set
	/// to randomTarget.
	/// </summary>
	IEnumerator attack2(){
		int count = 0;
		while(count < 20){
			GameObject missileObject = Instantiate(missile);
			missileObject.transform.parent = transform;
			
			missileObject.transform.localRotation = Quaternion.Euler(0, 0, 27.38f);
			missileObject.transform.localPosition = new Vector2(0.43f, 14.5f);
			
			missileScript script = missileObject.GetComponent<missileScript>();
			script.damageValueSetup(damageValue * 3);
			script.me = robot;
			script.randomTarget = true;
			
			count ++;
			
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	/// <summary>
	/// Scores each candidate by its absolute angular gap plus its rimitRange and keeps the lowest.
	/// A gap of 30 with reach 5 scores 35 and beats a gap of 20 with reach 20, which scores 40. The
	/// robot skips itself. When nothing is found, the current target is left as it is.
	/// </summary>
	void targetChoice(){
		GameObject target = null;
		float angle = 360f;
		
		foreach(int number in targetNumber){
			GameObject[] targets = GameObject.FindGameObjectsWithTag("robot" + number);
			foreach(GameObject candidate in targets){
				if(candidate == gameObject){
					continue;
				}
				
				float rotate = Mathf.DeltaAngle(transform.localEulerAngles.z, candidate.transform.localEulerAngles.z);
				rotate = Mathf.Abs(rotate) + candidate.GetComponent<enemyClass>().rimitRange;
				if(rotate < angle){
					angle = rotate;
					target = candidate;
				}
			}
		}
		
		if(target != null){
			this.target = target;
			targetScript = this.target.GetComponent<enemyClass>();
		}
	}
	
	/// <summary>
	/// Re-runs targetChoice once a second, so a locked-on robot can switch to a lower-scoring one.
	/// While writing, it only yields a frame at a time.
	/// </summary>
	IEnumerator keepTargetChoice(){
		while(true){
			
			if(planet.writing){
				yield return 0;
				continue;
			}
			
			yield return new WaitForSeconds(1f);
			
			targetChoice();
		}
	}
	
	/// <summary>
	/// The order is: colour the body and head at full alpha, wait 0.2 s, spawn the parts, swap the
	/// body to the cloud sprite and level it, fade the head, colour the cloud to zero alpha, then
	/// after 1.2 s destroy the life meter and this object.
	/// </summary>
	IEnumerator breakRobot(){
		coloration(robot, 206, 206, 206, 255, 0.2f);
		coloration(hed, 206, 206, 206, 255, 0.2f);
		yield return new WaitForSeconds(0.2f);

		dropParts();
		
		robot.GetComponent<SpriteRenderer>().sprite = cloud;
		robot.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		moveBy(robot, 0f, 0.7f, 0f);
		
		fadeSprite(hed, 1f, 0f, 0f, false);
		
		coloration(robot, 206, 206, 206, 0, 1f);
		
		yield return new WaitForSeconds(1.2f);
		Destroy(lifeMeter.gameObject);
		Destroy(gameObject);
	}

	void dropParts(){
		var planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();

		GameObject partsPrefab = Resources.Load<GameObject>("Prefabs/enemy/dropParts");
		
		Transform parent = GameObject.FindWithTag("robotGroup").transform;
		
		// Integer Random.Range excludes the upper bound, so 20 to 29 pieces drop.
		int count = Random.Range(20, 30);
		
		//ドロップするゆにっとの個数
		int uniqueValue = 5;
		
		//スプライト番号ランダム
		//それぞれ3色ある
		
		//降らせる位置, z軸ランダム
		float[] yRange = new float[]{-2.2f, 0};
		
		//降る幅 (z軸)
		float angleMod = 4;
		
		while(count > 0){
			// spriteIndex covers uniqueValue kinds times 3 colours. spriteIndex / 3 picks the kind
			// and spriteIndex % 3 the colour, e.g. 13 gives kind 4, colour 1, so dropPartsSprites
			// needs at least 5 rows of 3.
			int spriteIndex = Random.Range(0, 3 * uniqueValue);
			
			//生成
			GameObject instance = Instantiate(partsPrefab);
			GameObject tori = instance.transform.GetChild(0).gameObject;
			
			instance.transform.SetParent(parent);
			instance.transform.localPosition = Vector2.zero;
			instance.transform.localScale = Vector2.one;
			
			//降らせる場所をランダムに指定
			tori.transform.localPosition = new Vector2(0f, robot.transform.localPosition.y + yRange[0] + random(yRange[1]  - yRange[0]));
			
			//向き、角度に幅
			instance.transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z - angleMod + random(angleMod * 2));
			
			
				
			//スプライト指定
			tori.GetComponent<SpriteRenderer>().sprite = planet.dropPartsSprites[spriteIndex / 3][spriteIndex % 3];
			
			count --;
		}
		
	}
	
	//パーツを振るわせる
	IEnumerator vibration(){
		
		// Each 0.1 s cycle steps the body 0.008 in one of four directions and then back, so it
		// jitters without drifting.
		int direction = 0;
		float moveLevel = 0.008f;
		
		float duration = 0.05f;
		
		while(true){
			
			if(planet.writing){
				yield return 0;
				continue;
			}
			
			//ランダムに上下左右に移動
			direction = Random.Range(0, 4);
			
			Vector2 offset = (direction == 0) ? new Vector2(moveLevel, 0):
						  (direction == 1) ? new Vector2(-moveLevel, 0):
						  (direction == 2) ? new Vector2(0, moveLevel):
						  new Vector2(0, -moveLevel);
			
			moveBy(robot, offset.x, offset.y, duration);
			
			yield return new WaitForSeconds(duration);
			
			moveBy(robot, -offset.x, -offset.y, duration);
			
			yield return new WaitForSeconds(duration);
		}
	}
}
