/*
 * Drives a slow-turning enemy that wanders toward random target angles while its source object
 * bobs, and now and then spins source and fires missiles from four sides. Update handles the
 * turning, the attack timer and the song multiplier. The vibration coroutine wobbles the body and
 * keepMove moves source, and both pause while planet.writing is set. At zero life, Update stops
 * those two coroutines once and starts breakRobot, which turns the body into a cloud, scatters
 * parts and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class robot6 : enemyClass {

	private planetScript planet;

	//樹形
	private GameObject source;

	//cloneに載せる
	private GameObject robot;

	public GameObject missile;

	private Vector2 hedPosition;

	private Coroutine vibrationCoroutine;
	private Coroutine keepMoveCoroutine;
	private Coroutine attackCoroutine;

	/// <summary>
	/// Target z angle. It starts at 0 and is redrawn whenever the robot comes within 1 degree of
	/// it.
	/// </summary>
	private float targetPosition;

	//回転の方向
	private bool isRight = true;
	
	//serif enterSong
	private bool song;
	
	//animation curve(like easing)
	public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
	
	//一度だけ分解を開始するためのフラグ
	private bool once = true;
	
	private float attackDeray;
	/// <summary>
	/// The first attack check comes after 2 s. Later gaps are attackSpanValue plus random(3f),
	/// where attackSpanValue is 4 normally and 1.5 during the song.
	/// </summary>
	private float attackSpan = 2f;
	private float attackSpanValue = 4f;
	
	private bool isAttack;

	// Use this for initialization
	void Start () {
		
		planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();

		source = transform.GetChild(0).gameObject;
		// The body is the first child of source, so the body tilts on its own while also moving
		// with source.
		robot = source.transform.GetChild(0).gameObject;
		
		//体力
		this.maxLife = 500f;
		life = maxLife;
		
		//ダメージ値
		damageValue = 10;
		
		// Each leg starts from zero speed and ramps at addSpeed per second up to maxSpeed. At 0.4
		// per second to 0.6 this takes 1.5 s. With the song, 1.2 per second to 1.8 also takes 1.5
		// s.
		speed = 0f;
		maxSpeed = 0.6f;
		addSpeed = 0.4f;
		
		defaultSpeed = speed;


		vibrationCoroutine = StartCoroutine(vibration());
		keepMoveCoroutine = StartCoroutine(keepMove());
		
		lifeMeterSetup(0.9f);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(planet.writing){
			return;
		}
		
		lifeMeterDisplay(0f, 1.5f, robot);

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
				
				attackSpanValue = 4f;
			}
		}
		
		if(life <= 0){
			if(once){
				once = false;
				
				StopCoroutine(vibrationCoroutine);
				StopCoroutine(keepMoveCoroutine);
				
				StartCoroutine(breakRobot());
			}
		}else{
			attackDeray += Time.deltaTime;
		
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
			
			// The timer restarts whether or not an attack happens, so if targetCheck fails, the
			// next try is a full interval later.
			if(attackDeray > attackSpan){
				attackDeray = 0f;
				attackSpan = attackSpanValue + random(3f);
				
				if(targetCheck()){
					StartCoroutine(attack());
				}
			}
			
			transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + speed * plusMinus * Time.deltaTime);

			speed += addSpeed * Time.deltaTime;
			speed = (speed > maxSpeed) ? maxSpeed : speed;
			
			// Within 1 degree the leg ends. Speed drops to zero and a new target of -50 plus
			// random(100f) is drawn, so every heading change starts slowly.
			if(Mathf.Abs(angle) < 1f){
				speed = this.defaultSpeed;
				targetPosition = -50f + random(100f);
			}
		}
	}
	
	/// <summary>
	/// Spins source by 160 plus random(100) degrees over 1 s along curve, with the sign chosen by
	/// random(2) &gt; 1. The missiles fire at 0.5 s, parented to source at its orientation at that
	/// moment.
	/// </summary>
	IEnumerator attack(){
		
		float moveAngle = 160 + random(100);
		float plusMinus = (random(2) > 1)? 1 : -1;
		
		rotateBy(source, moveAngle * plusMinus, 1f, false, curve);
		
		yield return new WaitForSeconds(0.5f);
		
		missileRun();
	}
	
	/// <summary>
	/// Four sides: i = 0 is the top (y 1.7, rotation 90), 1 the right (x 1.7, rotation 0), 2 the
	/// bottom, 3 the left. Each side spreads 15 missiles evenly from -1.3 to 1.3, a step of 2.6 /
	/// 14, about 0.186. Because missilesPerSide - 1 is the divisor, missilesPerSide must stay
	/// above 1.
	/// </summary>
	void missileRun(){
		int i = 0;
		float add = 1.7f;
		float width = 1.3f;
		int missilesPerSide = 15;
		while(i < 4){
			float angle = 90 - 90 * i;
			
			float addY = (i == 0)? add: (i == 2)? -add: 0f;
			float addX = (i == 1)? add: (i == 3)? -add: 0f;
			
			for(int x = 0; x < missilesPerSide; x ++){
				GameObject missileObject = Instantiate(missile);
				missileObject.transform.SetParent(source.transform);
				
				missileObject.transform.localRotation = Quaternion.Euler(0, 0, angle);

				// The side's fixed axis takes ±1.7 and the other axis spreads. For example, x = 7
				// on the top side gives posX = -1.3 + 2.6 * 7/14 = 0.
				float posX = (addX != 0)? 
					addX : 
					-width + width * 2 * (x/(float)(missilesPerSide - 1));

				float posY = (addY != 0)? 
					addY :
					-width + width * 2 * (x/(float)(missilesPerSide - 1));
					
					
				missileObject.transform.localPosition = new Vector2(posX, posY);
				
				missileScript script = missileObject.GetComponent<missileScript>();
				// Ring missiles carry plain damageValue, 10 normally or 30 during the song, and 60
				// are spawned per attack.
				script.damageValueSetup(damageValue);
				script.me = robot;
				script.randomTarget = true;
			}
			i ++;
		}
	}
	
	/// <summary>
	/// Returns true at the first object tagged robot that is not this robot's body. With none,
	/// attack is skipped.
	/// </summary>
	bool targetCheck(){
		
		
		GameObject[] robots = GameObject.FindGameObjectsWithTag("robot");
		foreach(GameObject other in robots){
			if(other != robot){
				return true;
			}
		}
		return false;
	}
	
	IEnumerator breakRobot(){
		coloration(robot, 206, 206, 206, 255, 0.2f);
		yield return new WaitForSeconds(0.2f);
		
		// Here dropParts runs after the cloud swap, and the pieces are placed from source's height
		// rather than the body's.
		robot.GetComponent<SpriteRenderer>().sprite = cloud;
		robot.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		
		coloration(robot, 206, 206, 206, 0, 1f);

		dropParts();
		
		yield return new WaitForSeconds(1.2f);
		Destroy(lifeMeter.gameObject);
		Destroy(gameObject);
	}

	void dropParts(){
		var planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();

		GameObject partsPrefab = Resources.Load<GameObject>("Prefabs/enemy/dropParts");
		
		Transform parent = GameObject.FindWithTag("robotGroup").transform;
		
		// Gives 50 to 71 pieces, since integer Random.Range excludes 72. Indices span 6 kinds
		// times 3 colours, so dropPartsSprites needs 6 rows of 3.
		int count = Random.Range(50, 72);
		
		//ドロップするゆにっとの個数
		int uniqueValue = 6;
		
		//スプライト番号ランダム
		//それぞれ3色ある
		
		//降らせる位置, z軸ランダム
		float[] yRange = new float[]{-1.2f, 1.3f};
		
		//降る幅 (z軸)
		float angleMod = 3.9f;
		
		while(count > 0){
			int spriteIndex = Random.Range(0, 3 * uniqueValue);
			
			//生成
			GameObject instance = Instantiate(partsPrefab);
			GameObject tori = instance.transform.GetChild(0).gameObject;
			
			instance.transform.SetParent(parent);
			instance.transform.localPosition = Vector2.zero;
			instance.transform.localScale = Vector2.one;
			
			//降らせる場所をランダムに指定
			tori.transform.localPosition = new Vector2(0f, source.transform.localPosition.y + yRange[0] + random(yRange[1]  - yRange[0]));
			
			//向き、角度に幅
			instance.transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z - angleMod + random(angleMod * 2));
			
			
				
			//スプライト指定
			tori.GetComponent<SpriteRenderer>().sprite = planet.dropPartsSprites[spriteIndex / 3][spriteIndex % 3];
			
			count --;
		}
		
	}
	
	IEnumerator vibration(){
		while(true){
			if(planet.writing){
				yield return 0;
				continue;
			}
			
			// Each cycle tilts the body to -10 plus random(20f) degrees over 2 plus random(1f)
			// seconds. The next tilt starts once that time has passed.
			float duration = 2f + random(1f);
			
			//initial
			localRotateTo(robot, -10f + random(20f), duration, curve);
			
			yield return new WaitForSeconds(duration);
		}
	}
	
	IEnumerator keepMove(){
		while(true){
			
			if(planet.writing){
				yield return 0;
				continue;
			}
			
			// Moves source to local height 16 plus random(1f) over 3 plus random(1f) seconds along
			// curve. Repeating this makes it drift between nearby heights.
			float duration = 3f + random(1f);
			
			moveTo(source, 0f, 16f + random(1f), duration, false, curve);
			
			yield return new WaitForSeconds(duration);
		}
	}
}
