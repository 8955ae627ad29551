/*
 * Drives a heavy enemy that swings between -40 and 40 degrees while two heads spin in opposite
 * directions, and it damages robots that touch its trigger. Trigger enter and exit keep a 20-slot
 * table of touching robots, each with its own damage coroutine. Life can be restored at Start from
 * the ROBOT7_LIFE preference. breakRobot writes that key back to zero before destroying the
 * object.
 */
using UnityEngine;
using System.Collections;

public class robot7 : enemyClass {

	private planetScript planet;

	private GameObject robot;
	
	//首を数えていい感じに回す
	private GameObject[] hed = new GameObject[2];
	
	//回転を一回止める
	private Coroutine[] keepMoveCoroutine = new Coroutine[2];
	
	//一度だけ分解を開始するためのフラグ
	private bool once = true;
	
	private float attackDeray;
	
	//弾丸を出す感覚
	private float attackSpan = 2f;
	
	private float targetPosition;

	//回転の方向
	private bool isRight = true;

	//serif enterSong
	private bool song;

	/// <summary>
	/// Set when the death sequence starts. It is public, so other scripts can read it.
	/// </summary>
	public bool isBreak;
	
	//近距離のロボットを格納する
	private GameObject[] targets = new GameObject[20];
	/// <summary>
	/// Parallel to targets: attacks[i] is the coroutine that hits targets[i], so one index
	/// identifies both.
	/// </summary>
	private Coroutine[] attacks = new Coroutine[20];
	
	// Use this for initialization
	void Start () {
		
		planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();

		robot = transform.GetChild(0).gameObject;
		hed[0] = robot.transform.FindChild("robot_7_hed1").gameObject;
		hed[1] = robot.transform.FindChild("robot_7_hed2").gameObject;
		
		//体力
		this.maxLife = 30000f;
		life = maxLife;
		
		//ダメージ値
		damageValue = 30;
		
		speed = 0f;
		maxSpeed = 1.5f;
		addSpeed = 0.2f;
		
		defaultSpeed = speed;
		
		// The heads turn 360 degrees over 3 s and -360 over 3.2 s. The returned coroutines are
		// kept so Update can stop them at death.
		keepMoveCoroutine[0] = rotateBy(hed[0], 360, 3f, true);
		keepMoveCoroutine[1] = rotateBy(hed[1], -360, 3.2f, true);
		
		// Starts toward +40 or -40 at random. Update flips the sign each time the robot arrives
		// within 1 degree.
		targetPosition = (random(2) > 1)? 40: -40;
		
		lifeMeterSetup(1.1f);
		
		int savedLife;
		
		savedLife = PlayerPrefs.GetInt("ROBOT7_LIFE", 0);
		
		
		// A stored value above zero replaces maxLife as the starting life. With 0, the default
		// when the key is absent, life stays at 30000.
		if(savedLife > 0){
			life = savedLife;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		lifeMeterDisplay(0f, 1.5f, robot);

		if(song != planet.song){
			song = planet.song;
			if(song){
				maxSpeed *= 3f;
				addSpeed *= 3f;
				// attack reads damageValue on every hit, so a switch takes effect on running
				// contacts too, for example 30 rising to 90.
				damageValue *= 3;
			}else{
				maxSpeed /= 3f;
				addSpeed /= 3f;
				damageValue /= 3;
			}
		}
		
		if(life <= 0){
			if(once){
				once = false;

				StopCoroutine(keepMoveCoroutine[0]);
				StopCoroutine(keepMoveCoroutine[1]);
				
				StartCoroutine(breakRobot());
			}
		}else{
		
			float angle = Mathf.DeltaAngle(targetPosition, transform.localEulerAngles.z);
			
			
			
			if(angle < 0){
				if(isRight){
					isRight = false;
					speed = defaultSpeed;
				}
			}else{
				if(!isRight){
					isRight = true;
					speed = defaultSpeed;
				}
			}
			
			int plusMinus = (isRight)? -1: 1;
			
			transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + speed * plusMinus * Time.deltaTime);

			speed += addSpeed * Time.deltaTime;
			speed = (speed > maxSpeed) ? maxSpeed : speed;
			
			// Speed resets to zero on arrival, so each swing ramps at 0.2 per second up to 1.5,
			// reaching the cap after 7.5 s.
			if(Mathf.Abs(angle) < 1f){
				speed = this.defaultSpeed;
				targetPosition = (targetPosition > 0f)? -40: 40;
				
			}
		}
		
	}
	
	void OnTriggerEnter2D(Collider2D col){
		// Ignores its own body and anything not tagged robot. When all 20 slots are full, the
		// contact is not tracked and deals no damage.
		if(col.gameObject != robot && col.tag == "robot"){
			int i = targetRegister(col.gameObject);
			if(i != -1){
				attacks[i] = StartCoroutine(attack(i));
			}
		}
	}
	
	void OnTriggerExit2D(Collider2D col){
		if(col.gameObject != robot && col.tag == "robot"){
			targetDelete(col.gameObject);
		}
	}
	
	IEnumerator attack(int index){
		// The enemyClass is looked up in parents because the collider can sit on a child. The loop
		// hits every 0.2 s until the slot is cleared on exit, refilled, or the object is destroyed.
		GameObject targetObject = targets[index];
		enemyClass target = targetObject.GetComponentInParent<enemyClass>();
		
		while(targets[index] != null && targets[index] == targetObject){
			target.life -= damageValue;
			yield return new WaitForSeconds(0.2f);
			
		}
	}
	
	/// <summary>
	/// Fills the first empty slot and returns its index, or -1 when none is free. A stored object
	/// destroyed since then compares equal to null under Unity's equality, so its slot is reused.
	/// </summary>
	int targetRegister(GameObject obj){
		int i = 0;
		for(;i < targets.Length; i ++){
			if(targets[i] == null){
				targets[i] = obj;
				break;
			}
		}
		
		if(i < targets.Length){
			return i;
		}else{
			return -1;
		}
	}
	
	/// <summary>
	/// Clears only the first slot holding obj and stops its coroutine, so the hits end at once
	/// instead of at the loop's next 0.2 s check.
	/// </summary>
	void targetDelete(GameObject obj){
		for(int i = 0; i < targets.Length; i ++){
			if(targets[i] == obj){
				targets[i] = null;
				StopCoroutine(attacks[i]);
				break;
			}
		}
	}
	
	IEnumerator breakRobot(){
		// Set before the first wait, so isBreak is already true during the 0.2 s colouring.
		isBreak = true;
		coloration(robot, 206, 206, 206, 255, 0.2f);
		foreach(GameObject head in hed){
			coloration(head, 206, 206, 206, 255, 0.2f);
		}
		yield return new WaitForSeconds(0.2f);
		
		robot.GetComponent<SpriteRenderer>().sprite = cloud;
		robot.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		
		coloration(robot, 206, 206, 206, 0, 1f);
		scaleTo(robot, 1.5f, 1.5f, 0f);
		foreach(GameObject head in hed){
			fadeSprite(head, 1f, 0f, 0f, false);
		}
		dropParts();
		
		// Clearing the key means the next Start begins at the full maxLife.
		PlayerPrefs.SetInt("ROBOT7_LIFE", 0);
		yield return new WaitForSeconds(1.2f);
		Destroy(lifeMeter.gameObject);
		Destroy(gameObject);
	}

	void dropParts(){
		var planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();
		
		GameObject partsPrefab = Resources.Load<GameObject>("Prefabs/enemy/dropParts");
		
		Transform parent = GameObject.FindWithTag("robotGroup").transform;
		
		// Always 100 pieces, from 7 kinds times 3 colours, so dropPartsSprites needs 7 rows of 3.
		int count = 100;
		
		//ドロップするゆにっとの個数
		int uniqueValue = 7;
		
		//スプライト番号ランダム
		//それぞれ3色ある
		
		//降らせる位置, z軸ランダム
		float[] yRange = new float[]{-2.0f, -0.3f};
		
		//降る幅 (z軸)
		float angleMod = 14f;
		
		// Adds 25000 to 34999 to planet.money. This runs once per defeat, since dropParts is
		// called only from breakRobot, which the once flag guards.
		planet.money += Random.Range(25000, 35000);
		
		while(count > 0){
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
}
