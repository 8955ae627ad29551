/*
 * Runs the main planet screen. It restores saved progress from PlayerPrefs, keeps the money
 * counter in step, spawns robots that drop parts, and drives two antenna meters (grow and
 * reception), a send antenna, a timed radio-wave boost, an item shop, a scrolling voice wheel, and
 * ad and share hooks. Start loads state in a fixed order, launches long-running coroutines (noise,
 * charge, itemCheck, one robot loop per unlocked robot), and credits time spent away through
 * autoRobotWar. Money is the shared resource: meter coroutines spend it in small steps, and Update
 * and the save helpers write it to two PlayerPrefs keys. Received and sent voices pass between
 * coroutines as '#'-joined strings in PlayerPrefs: WAIT_VOICE holds the pending text, VOICE and
 * SEND_VOICE hold the lists that voiceSetup splits.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using NCMB;

public class planetScript : publicAction {

	/// <summary>
	/// Current page index, 0 to 3, set by transitSetup; the previous value decides whether the
	/// banner and main BGM come back. NonSerialized keeps Unity from storing it with the scene.
	/// </summary>
	[System.NonSerialized]
	public int condition = 0;

	public GameObject moneySource;
	public Text moneyLabel;
	public GameObject[] robots;
	/// <summary>
	/// Seven sprite sheets, filled in Start from dig_item1 to dig_item7. autoRobotWar indexes them
	/// as [partsIndex / 3][partsIndex % 3], so each sheet must hold at least three sprites.
	/// </summary>
	public Sprite[][] dropPartsSprites = new Sprite[7][];
	/// <summary>
	/// Upper bound on dropped parts. Update trims any excess at random, and autoRobotWar only
	/// spawns up to the free room left under this bound.
	/// </summary>
	private int dropPartsCapacity = 200;
	public AnimationCurve curve = AnimationCurve.Linear(0f,0f,1f,1f);
	public GameObject planetUi;
	public GameObject back;
	public Text[] mainText;
	public AudioSource bgmPlayer;
	private bool wait = false;
	private int level = 0;
	public int money = 0;
	/// <summary>
	/// Last money value shown on the label. Update compares it with money to detect a change.
	/// </summary>
	private int strageMoney = 0;
	public bool song = false;
	public bool writing = false;
	public int dropPartsLength = 0;
	public AudioClip[] bgm;
	private AdfurikunMovieRewardUtility adfurikun;
	private bool tutorial = false;
	public bool isQuitAlert = false;
	private float moneySaveTime = 0f;
	public GameObject[] antennaParts;
	/// <summary>
	/// Point costs indexed by level. Row 0 is the grow meter with seven entries (levels 0 to 6);
	/// row 1 is the reception meter with eight entries (levels 0 to 7). At level 7 antennaFillEvent
	/// stops switching back to grow, so row 0 is not read at that level.
	/// </summary>
	private int[][] antennaNeedPoint = new int[][]{new int[]{60,310,1200,2600,4400,11000,18500},new int[]{0,40,270,1000,2200,3700,9500,14800}};
	/// <summary>
	/// True while the grow meter is active. It is saved as ANTENNA_CONDITION, where 0 means grow
	/// and 1 means reception.
	/// </summary>
	private bool antennaConditionGrew = true;
	/// <summary>
	/// Index 0 holds grow points and index 1 holds reception points. Both are loaded in Start and
	/// saved when a button is released.
	/// </summary>
	private int[] antennaPoint;
	/// <summary>
	/// Minutes to wait after a reception, indexed by level - 1: level 1 waits 3 minutes and level 7
	/// waits 25.
	/// </summary>
	private int[] receptionDuration = new int[]{3,5,7,10,15,20,25};
	private Coroutine receptionCoroutine;
	private System.DateTime waitStartTime;
	public Text waitTimeLabel;
	private bool isAntennaButton = false;
	public Text[] antennaMeterLabal;
	public GameObject[] antennaMeterFill;
	private GameObject voiceGroup;
	public GameObject receptionVoiceGroup;
	public GameObject voiceButton;
	private bool voiceButtonEnabled = true;
	private GameObject[] voiceList;
	private string[] voiceArray;
	private int voiceLength;
	private Coroutine viewerCoroutine;
	private bool voiceSendBool = false;
	private float posX = 0f;
	private bool inertiaPlus = false;
	private bool inertia = false;
	private float inertiaForce = 0f;
	private int viewerCondition = 0;
	private float nowAngle = 0f;
	private bool isVoiceDisplay = false;
	private System.DateTime chargeTime;
	public GameObject radioWaveIcon;
	public GameObject rewardIcon;
	public GameObject[] wave;
	private int chargeSecond = 0;
	private Coroutine startChargeCroutine;
	private Coroutine isReward;
	private bool radioWaveEnbled = false;
	private int adsCount = 0;
	/// <summary>
	/// Seconds between spawns for each robot index. autoRobotWar also divides elapsed time by these
	/// values. There are six entries, matching the six robot levels that enemyLevelPrice allows
	/// before its -1.
	/// </summary>
	private float[] robotSpan = new float[]{3,5,5,8,10,20};
	public AudioSource wavePlayer;
	private bool adViewing = false;
	private bool adButtonBool = false;
	private bool waveBool = true;
	public AudioClip[] seArray;
	public AudioSource[] getSePlayers;
	private bool isSe = false;
	private float seSpan = 0.01f;
	private bool sePlayEnabled = false;
	private int playlength = 0;
	private int sePlayCount = 0;
	private int seCount = 0;
	public GameObject sendAntenna;
	public GameObject writingGroupPrefab;
	public GameObject sendVoiceGroup;
	public GameObject sendVoiceButton;
	public GameObject sendVoiceBackButton;
	private Coroutine sendVoiceWaveCroutine;
	private int sendAntennaLevel = 0;
	/// <summary>
	/// One cost for each send antenna level. sendAntennaLevel only ever rises from 0 to 1.
	/// </summary>
	private int[] sendAntennaNeedPoint = new int[]{21800,21800};
	private int sendAntennaPoint = 0;
	private Coroutine sendCoroutine;
	public Text[] itemPriceText;
	public GameObject[] itemButtonObject;
	/// <summary>
	/// Price of each robot upgrade by current level. -1 marks the maximum, which itemSetup shows as
	/// MAX.
	/// </summary>
	private int[] enemyLevelPrice = new int[]{50,290,1200,2400,4200,-1};
	private int[] radioWavePrice = new int[]{30,280,1000,2000,3500,5300,6800,8900,-1};
	/// <summary>
	/// Index 0 is the robot level and index 1 is the radio-wave level. itemPrice has a third slot
	/// for the ad-removal purchase: 0 while it can be bought, -1 once adsless.
	/// </summary>
	private int[] itemLevel = new int[2];
	private int[] itemPrice = new int[3];
	public AudioSource noise;
	public AudioClip[] noiseClip;
	/// <summary>
	/// Last alpha state applied to each shop button, so itemCheck fades a button only when its
	/// state changes.
	/// </summary>
	private bool[] itemAlphaCondition = new bool[]{true,true,false};
	private bool adsFirst = true;
	private System.DateTime writingStartTime;
	public GameObject partsPrefab;
	/// <summary>
	/// Per-robot multiplier, divided by 3, that scales how many parts are credited for time away.
	/// </summary>
	private float[] pausePoint = new float[]{2.5f,5.4f,7f,14.6f,23.8f,61.8f};
	private bool pause = false;
	public GameObject cameraButton;
	private bool permissionChange = false;
	public bool adsless;
	private GoogleMobileAds.Api.BannerView bannerView;
	private GoogleMobileAds.Api.InterstitialAd interstitial;
	private bool isInterstitialClose = false;
	/// <summary>
	/// Counts eligible visits to page 0. An interstitial is attempted when the count is a multiple
	/// of 3.
	/// </summary>
	private int interstitialSwitch = 0;
	
	void Start () {
		// A missing ID marks a first launch. A random ID is stored and the tutorial is switched
		// on.
		if(PlayerPrefs.GetInt("ID",-1) == -1){
			PlayerPrefs.SetInt("ID",Random.Range(0,2000000000));
			PlayerPrefs.Save();
			tutorial = true;
		}
		adfurikun = GameObject.FindWithTag("adfurikun").GetComponent<AdfurikunMovieRewardUtility>();
		level = PlayerPrefs.GetInt("LEVEL",0);
		money = PlayerPrefs.GetInt("MONEY",0);
		int money2 = PlayerPrefs.GetInt("MONEY2",0);
		// MONEY is written on spending, pause and quit, and MONEY2 on every change Update sees, so
		// the larger of the two is kept. For example, MONEY 120 and MONEY2 150 give 150.
		money = money >= money2 ? money : money2;
		// Synced before the refund below, so if the refund changes money, Update will redraw the
		// label and save it.
		strageMoney = money;
		moneyLabel.text = money.ToString();
		antennaConditionGrew = PlayerPrefs.GetInt("ANTENNA_CONDITION",0) == 0;
		antennaPoint = new int[]{PlayerPrefs.GetInt("GREW_POINT",0),PlayerPrefs.GetInt("RECEPTION_POINT",0)};
		// Reception points above the current level's cost are returned as money, leaving the meter
		// one point short. For example, at level 2 (cost 270) with 300 saved: money rises by 31
		// and the points become 269.
		if(antennaPoint[1] > antennaNeedPoint[1][level]){
			money += antennaPoint[1] - antennaNeedPoint[1][level] + 1;
			antennaPoint[1] = antennaNeedPoint[1][level] - 1;
			PlayerPrefs.SetInt("RECEPTION_POINT",antennaPoint[1]);
			PlayerPrefs.Save();
		}
		sendAntennaPoint = PlayerPrefs.GetInt("SEND_ANTENNA_POINT",0);
		sendAntennaLevel = PlayerPrefs.GetInt("SEND_ANTENNA_LEVEL",0);
		itemLevel[0] = PlayerPrefs.GetInt("ENEMY_LEVEL",0);
		itemLevel[1] = PlayerPrefs.GetInt("RADIOWAVE_LEVEL",0);
		Debug.Log(level);
		Debug.Log(antennaConditionGrew);
		wait = PlayerPrefs.GetInt("WAIT",0) == 1;
		// The fixed default string is parsed only when no wait has ever been saved.
		waitStartTime = System.DateTime.Parse(PlayerPrefs.GetString("WAIT_START_TIME","2016/05/26 00:00:00"));
		cloudSetup();
		StartCoroutine("keepNoise");
		for(int i = 0;i < dropPartsSprites.Length;i++){
			dropPartsSprites[i] = Resources.LoadAll<Sprite>("dig_item/" + "dig_item" + (i + 1).ToString());
		}
		// Order matters: antennaSetup needs level and antennaPoint, robotSetup and autoRobotWar
		// need itemLevel, and autoRobotWar also needs the sprite sheets loaded above.
		antennaSetup();
		sendAntennaSetup();
		StartCoroutine("charge");
		itemSetup();
		robotSetup();
		StartCoroutine("itemCheck");
		autoRobotWar();
		GameObject sikaku = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/sikaku"));
		fadeSprite(sikaku,1,0,2,true);
		
	}
	
	public void adsStart () {
		// With ads removed, no interstitial is loaded; the money label is moved to y 1140 instead.
		if(adsless) moveTo(moneyLabel.gameObject,0,1140,0,false);
		else requestInterstitial();
	}

	// Update is called once per frame
	void Update () {
		// Any change to money since the last frame redraws the label and persists the value under
		// MONEY2.
		if(strageMoney != money){
			moneyLabel.text = money.ToString();
			strageMoney = money;
			moneySave2();
		}
		// The excess over capacity is removed by picking that many distinct random parts from the
		// tagged objects. For example, 205 parts with capacity 200 removes 5.
		if(dropPartsLength > dropPartsCapacity){
			GameObject[] parts = GameObject.FindGameObjectsWithTag("dropParts");
			int left = parts.Length;
			for(int i = dropPartsLength - dropPartsCapacity;0 < i;i--){
				// A picked part leaves the draw, so no part is removed and counted off twice.
				int random = Random.Range(0,left--);
				parts[random].GetComponentInParent<dropPartsScript>().removeParts();
				parts[random] = parts[left];
			}
		}
		// isQuitAlert blocks a second quit prefab from opening while it is set.
		if(Input.GetKeyDown(KeyCode.Escape) && !isQuitAlert){
			tutorialCreate(true,"quit");
			isQuitAlert = true;
		}
		// F1 toggles writing, and robotCoroutine skips spawning while writing is true.
		if(Input.GetKeyDown(KeyCode.F1)) writing = !writing;
	}

	private void moneySave ()
	{
		PlayerPrefs.SetInt ("MONEY", money);
		PlayerPrefs.Save ();
	}

	private void moneySave2 ()
	{
		PlayerPrefs.SetInt ("MONEY2", money);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Returns the phase of the first touch, or Canceled when there are no touches, so checks
	/// against Began, Moved or Ended fail without touches.
	/// </summary>
	private TouchPhase isTouch(){
		if(0 < Input.touchCount) return Input.GetTouch(0).phase;
		else return TouchPhase.Canceled;
	}

	public void startButton(){
		// Slides the planet, backdrop and UI into the main view over 0.5 s. It shows the banner as
		// the slide ends and removes the title Stage after 0.6 s.
		float duration = 0.5f;
		
		moveTo(gameObject,0,-19.3f,duration,false,curve);
		moveTo(back,0,0,duration,false,curve);
		moveTo(planetUi,0,-1390,duration,false,curve);
		Invoke("requestBanner",duration);
		Invoke("titleDestoy",0.6f);
		if(tutorial) StartCoroutine("tutorialSetup");
	}

	/// <summary>
	/// First-run walkthrough. Each step moves the circle, waits for the planet's z angle to change,
	/// then waits until it lands in a window around 270, 180, 270, 0 and 90. It ends with a swipe
	/// demo and finishes once money has grown by 10.
	/// </summary>
	IEnumerator tutorialSetup(){
		Transform parent = GameObject.FindWithTag("Canvas").transform;
		Image panel = new GameObject().AddComponent<Image>();
		panel.transform.SetParent(parent);
		panel.rectTransform.sizeDelta = new Vector2(1280.0f,720.0f);;
		panel.transform.localScale = Vector2.one;
		moveTo(panel.gameObject,100,0,0,false);
		panel.transform.SetAsLastSibling();
		fade(panel.gameObject,1,0,0,false);
		yield return new WaitForSeconds(0.7f);
		GameObject circle = Instantiate(Resources.Load<GameObject>("Prefabs/tutorialCircle"));
		circle.transform.SetParent(parent);
		scaleTo(circle,5,5,0,null);
		scaleTo(circle,1,1,1,curve);
		moveTo(circle,-594,-226,0,false,null);
		Coroutine flashingCroutine = StartCoroutine("flashing",circle);
		circle.transform.SetAsFirstSibling();
		// Captures the current angle so the loop below waits for any rotation before hiding the
		// circle.
		float angle = transform.localEulerAngles.z;
		while(angle == transform.localEulerAngles.z) yield return 0;
		// Parks the circle off screen while the player rotates; the loop after this continues only
		// once z lies strictly between 260 and 280.
		moveTo(circle,0,1500,0,false,null);
		while(transform.localEulerAngles.z <= 260 || 280 <= transform.localEulerAngles.z) yield return 0;
		moveTo(circle,-594,-226,0,false,null);
		scaleTo(circle,5,5,0,null);
		scaleTo(circle,1,1,1,curve);
		yield return new WaitForSeconds(0.2f);
		angle = transform.localEulerAngles.z;
		while(angle == transform.localEulerAngles.z) yield return 0;
		moveTo(circle,0,1500,0,false,null);
		moveTo(panel.gameObject,-100,0,0,false);
		while(transform.localEulerAngles.z <= 170 || 190 <= transform.localEulerAngles.z) yield return 0;
		moveTo(circle,594,-226,0,false,null);
		scaleTo(circle,5,5,0,null);
		scaleTo(circle,1,1,1,curve);
		yield return new WaitForSeconds(0.2f);
		angle = transform.localEulerAngles.z;
		while(angle == transform.localEulerAngles.z) yield return 0;
		moveTo(circle,0,1500,0,false,null);
		while(transform.localEulerAngles.z <= 260 || 280 <= transform.localEulerAngles.z) yield return 0;
		moveTo(circle,594,-226,0,false,null);
		scaleTo(circle,5,5,0,null);
		scaleTo(circle,1,1,1,curve);
		yield return new WaitForSeconds(0.2f);
		angle = transform.localEulerAngles.z;
		while(angle == transform.localEulerAngles.z) yield return 0;
		// The window around 0 wraps past 360, so the wait uses && and ends when z is above 350 or
		// below 10.
		moveTo(circle,0,1500,0,false,null);
		while(transform.localEulerAngles.z <= 350 && 10 <= transform.localEulerAngles.z) yield return 0;
		moveTo(circle,594,-226,0,false,null);
		scaleTo(circle,5,5,0,null);
		scaleTo(circle,1,1,1,curve);
		yield return new WaitForSeconds(0.2f);
		angle = transform.localEulerAngles.z;
		while(angle == transform.localEulerAngles.z) yield return 0;
		moveTo(circle,0,1500,0,false,null);
		moveTo(panel.gameObject,0,0,0,false);
		while(transform.localEulerAngles.z <= 80 || 100 <= transform.localEulerAngles.z) yield return 0;
		moveTo(circle,0,1500,0,false,null);
		// Stops the circle's flashing early so frip can animate the same circle below.
		StopCoroutine(flashingCroutine);
		yield return new WaitForSeconds(1);
		GameObject frame = Instantiate(Resources.Load<GameObject>("Prefabs/tutorialFrame"));
		frame.transform.SetParent(parent);
		frame.transform.localScale = Vector2.one;
		frame.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(1280.0f,520.0f);
		moveTo(frame,0,100,0,false);
		fade(frame,1,0,0,false);
		StartCoroutine("flashing",frame);
		frame.transform.SetAsFirstSibling();
		circle.transform.SetAsLastSibling();
		// The two waits that follow require z to drop to 85 or below and then rise to 95 or above,
		// so the player must swipe back across 90.
		Coroutine fripCoroutine = StartCoroutine(frip(circle,100));
		while(85 < transform.localEulerAngles.z) yield return 0;
		while(transform.localEulerAngles.z < 95) yield return 0;
		StopCoroutine(fripCoroutine);
		fade(circle,-1,0,1,false);
		yield return new WaitForSeconds(1);
		frame.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(1280.0f,240.0f);
		moveTo(frame,0,-250,0,false);
		fripCoroutine = StartCoroutine(frip(circle,-240));
		
		// Snapshot of money; the tutorial ends once earnings since this point reach 10. Clearing
		// tutorial also ends the flashing and frip loops, which then destroy their targets.
		int nowMoney = money;
		while(money - nowMoney < 10) yield return 0;
		tutorial = false;
		Destroy(panel);
	}

	/// <summary>
	/// Blinks the target in a 1.3 s cycle for as long as tutorial is true, then destroys it.
	/// </summary>
	IEnumerator flashing(GameObject target){
		while(tutorial){
			fade(target,0,1,0.3f,false);
			yield return new WaitForSeconds(0.3f);
			fade(target,1,0,1.0f,false);
			yield return new WaitForSeconds(1);
		}
		Destroy(target);
	}

	/// <summary>
	/// After 1 s, sweeps the target along posY from x -300 to 150, -150 and 300, about 3.3 s per
	/// cycle, until tutorial clears; then destroys it.
	/// </summary>
	IEnumerator frip(GameObject target,float posY){
		yield return new WaitForSeconds(1);
		while(tutorial){
			moveTo(target,-300,posY,0,false,null);
			moveTo(target,150,posY,0.6f,false,curve);
			fade(target,0,1,0.2f,false);
			yield return new WaitForSeconds(0.9f);
			moveTo(target,-150,posY,0.4f,false,curve);
			yield return new WaitForSeconds(0.7f);
			moveTo(target,300,posY,0.6f,false,curve);
			yield return new WaitForSeconds(0.4f);
			fade(target,1,0,0.2f,false);
			yield return new WaitForSeconds(1.3f);
		}
		Destroy(target);
	}

	void titleDestoy(){
		Destroy(GameObject.FindWithTag("Stage"));
	}

	void antennaSetup(){
		// Antenna parts with index below level are shown, so level 3 shows parts 0 to 2.
		for(int i = 0;i < 7;i++){
			float alpha = i < level ? 1 : 0;
			fadeSprite(antennaParts[i],alpha,alpha,0,false);
		}
		// During a wait, both point labels are blanked and receptionWait drives the meters.
		// Otherwise the active meter shows the points left: grow at level 2 with 100 points shows
		// 1100 and a fill of 100/1200.
		if(wait){
			antennaMeterLabal[0].text = string.Empty;
			antennaMeterLabal[1].text = string.Empty;
			StartCoroutine("receptionWait");
		}else{
			int active = antennaConditionGrew ? 0 : 1;
			int other = !antennaConditionGrew ? 0 : 1;
			antennaMeterLabal[active].text = (antennaNeedPoint[active][level] - antennaPoint[active]).ToString();
			antennaMeterDisplay((float)antennaPoint[active] / antennaNeedPoint[active][level],antennaConditionGrew);
			antennaMeterDisplay(0,!antennaConditionGrew);
			antennaMeterLabal[other].text = string.Empty;
			waitTimeLabel.text = string.Empty;
		}
	}

	IEnumerator receptionStart(){
		// Yielding first lets StartCoroutine return, so receptionCoroutine is assigned before any
		// path below calls receptionError, which stops that coroutine.
		yield return 0;
		// Below level 7 the voice comes from Resources/voice/<level>. At level 7 it is fetched
		// from the NCMB Voice class by first reading the highest number and then trying random
		// numbers.
		if(level < 7){
			string voice = Resources.Load<TextAsset>("voice/" + level.ToString()).text;
			PlayerPrefs.SetString("WAIT_VOICE",voice);
			PlayerPrefs.Save();
		}else{
			if(Application.internetReachability != NetworkReachability.NotReachable){
				Debug.Log("a");
				int length = -1;
				NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("Voice");
			    query.Limit = 1;
			    query.OrderByDescending("number");
			    // On success, length takes the number from the single highest record. An error
			    // starts receptionError, which stops this coroutine.
			    query.FindAsync ((List<NCMBObject> objList ,NCMBException e) => {
			        if (e != null) {
						StartCoroutine(receptionError());
			        } else {
			            // 取得成功時の処理
			            foreach (NCMBObject obj in objList) {
							length = int.Parse(obj["number"].ToString());
			            }
			        }
			    });
				float timeout = 0f;
				bool once = true;
				// After 3 s without a length, the error starts once; the once flag prevents repeat
				// error coroutines on later frames.
				while(length == -1){
					yield return 0;
					timeout += Time.deltaTime;
					if(3 < timeout){
						if(once){
							once = false;
							StartCoroutine(receptionError());
						}
					}
				}
				Debug.Log(length);
				int voiceSearchCount = 0;
				string voice = string.Empty;
				// Up to ten random numbers are tried. The integer Random.Range excludes length, so
				// a pick runs from 0 to length - 1, and voice stays empty if no record matches.
				while(voice == string.Empty && voiceSearchCount < 10){
					int number = Random.Range(0,length);
					bool voiceBool = false;
					NCMBQuery<NCMBObject> voiceQuery = new NCMBQuery<NCMBObject>("Voice");
					voiceQuery.WhereEqualTo("number",number);
					voiceQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
				        if (e != null) StartCoroutine(receptionError());
						else {
							foreach (NCMBObject obj in objList) {
								voice = obj["voice"].ToString();
							}
							Debug.Log(voice);
							voiceBool = true;
						}
					});
					while(!voiceBool) yield return 0;
					Debug.Log("yie");
					voiceSearchCount ++;
				}
				Debug.Log(voice);
				if(voice != string.Empty){
					PlayerPrefs.SetString("WAIT_VOICE",voice);
					PlayerPrefs.Save();
				}else{
					// receptionError stops this coroutine through receptionCoroutine, so the
					// endless wait that follows only parks it.
					StartCoroutine(receptionError());
					while(true) yield return 0;
				}
			}else{
				StartCoroutine(receptionError());
				while(true) yield return 0;
			}
		}
		// The start time is saved as a string, so Start can parse it after a restart and
		// receptionWait can resume the countdown.
		waitStartTime = UnbiasedTime.Instance.Now();
		PlayerPrefs.SetString("WAIT_START_TIME",waitStartTime.ToString());
		PlayerPrefs.SetInt("WAIT",1);
		wait = true;
		PlayerPrefs.Save();
		// Level has already been raised by the grow fill, so it is at least 1 here. For example,
		// level 3 waits receptionDuration[2] = 7 minutes, or 420 s.
		int waitSecond = receptionDuration[level - 1] * 60;
		push("こえ\u3000を\u3000じゅしん\u3000しました",waitSecond,PlayerPrefs.GetInt("ID"));
		antennaSetup();
		yield return 0;
	}
	
	/// <summary>
	/// nomal picks between two messages. The reception is refunded through receptionCancel and
	/// stopped, and the error label slides from x -780 to -466, returning after 5 s.
	/// </summary>
	IEnumerator receptionError(bool nomal = true){
		GameObject.FindWithTag("error").GetComponent<Text>().text = nomal ? "えらー\nおふらいん\u3000もしくは\nどうしようもない\u3000なにか" : "いま\u3000じゅしん\u3000かのう\u3000な\nこえ\u3000は\u3000すべて\u3000じゅしん\nしています";
		receptionCancel();
		StopCoroutine(receptionCoroutine);
		receptionCoroutine = null;
		moveTo(GameObject.FindWithTag("error"),-780,250,0,false,null);
		moveTo(GameObject.FindWithTag("error"),-466,250,0.6f,false,null);
		yield return new WaitForSeconds(5);
		moveTo(GameObject.FindWithTag("error"),-780,250,0.6f,false,null);
	}

	/// <summary>
	/// Leaves the reception meter one point short and returns one coin, so one more point restarts
	/// the reception. At level 7 the points become 14799.
	/// </summary>
	private void receptionCancel(){
		antennaPoint[1] = antennaNeedPoint[1][level] - 1;
		money ++;
		antennaMeterLabal[1].text = "1";
		PlayerPrefs.SetInt("RECEPTION_POINT",antennaPoint[1]);
		moneySave();
	}

	/// <summary>
	/// Once a second, compares elapsed time with the level's duration. For example, 5 minutes with
	/// 130 s elapsed gives a fill of 170/300 on both meters and the label 02:50. At expiry it waits
	/// a frame, then calls reception.
	/// </summary>
	IEnumerator receptionWait(){
		int duration = receptionDuration[level - 1];
		System.TimeSpan waitSpan = new System.TimeSpan(0,duration,0);
		while(true){
			System.TimeSpan span = UnbiasedTime.Instance.Now() - waitStartTime;
			if(span < waitSpan){
				float totalSecond = (float)span.TotalSeconds;
				float remaining = (duration * 60 - totalSecond) / (duration * 60);
				antennaMeterDisplay(remaining,true);
				antennaMeterDisplay(remaining,false);
				System.TimeSpan displaySpan = waitSpan - span;
				string second = Mathf.FloorToInt((float)displaySpan.TotalSeconds % 60).ToString();
				// Single-digit values get a leading zero so the label keeps the mm:ss form.
				second = second.Length != 1 ? second : "0" + second;
				string minute = Mathf.FloorToInt((float)displaySpan.TotalMinutes).ToString();
				minute = minute.Length != 1 ? minute : "0" + minute;
				waitTimeLabel.text = minute + ":" + second;
				yield return new WaitForSeconds(1);
			}else{
				yield return 0;
				reception();
				break;
			}
		}
	}

	void reception(){
		// Puts the waiting voice in front of the '#'-joined VOICE list, so the newest comes first
		// and a trailing segment follows. The first reception of A stores A#, which voiceSetup
		// splits into [A, ""] and counts as one voice.
		string voice = PlayerPrefs.GetString("WAIT_VOICE");
		voice += "#" + PlayerPrefs.GetString("VOICE",string.Empty);
		PlayerPrefs.SetString("VOICE",voice);
		PlayerPrefs.SetInt("WAIT",0);
		wait = false;
		antennaSetup();
		PlayerPrefs.Save();
	}

	public void antennaGrewButton(bool up){
		// Ignored while the reception meter is active or a wait runs. True starts filling; false
		// ends the loop through isAntennaButton.
		if(!antennaConditionGrew || wait) return;
		isAntennaButton = up;
		if(up) StartCoroutine(antennaGrew(true));
	}

	public void antennaReceptionButton(bool up){
		if(antennaConditionGrew || wait) return;
		Debug.Log("aa");
		isAntennaButton = up;
		if(up) StartCoroutine("antennaGrew",false);
	}

	IEnumerator antennaGrew(bool grew){
		float duration = 0.1f;
		float maxDuration = 3.0f;
		int meter = grew ? 0 : 1;
		// Each step is cost / 300 rounded up, given every 0.01 s, so a full fill takes about 3 s
		// of holding. Cost 1200 gives 4 points a step and 300 steps.
		int value = Mathf.CeilToInt((antennaNeedPoint[meter][level] * (duration / maxDuration)) / 10);
		Debug.Log(value);
		while(isAntennaButton){
			// With no money left, the button state is cleared and the loop ends.
			if(money <= 0){
				isAntennaButton = false;
				break;
			}
			int difference = antennaNeedPoint[meter][level] - antennaPoint[meter];
			// Each step is clipped to the points still needed and to the money available, so money
			// never goes below zero here.
			int thisValue = difference >= value ? value : difference;
			thisValue = money >= thisValue ? thisValue : money;
			antennaPoint[meter] += thisValue;
			money -= thisValue;
			difference = antennaNeedPoint[meter][level] - antennaPoint[meter];
			antennaMeterLabal[meter].text = difference.ToString();
			moneyLabel.text = money.ToString();
			antennaMeterDisplay((float)antennaPoint[meter] / antennaNeedPoint[meter][level],grew);
			// On a full meter the button state is dropped, a grow raises and saves level, points
			// reset to 0, and antennaFillEvent switches meters.
			if(difference <= 0){
				isAntennaButton = false;
				if(grew){
					level ++;
					PlayerPrefs.SetInt("LEVEL",level);
				}
				antennaPoint[meter] = 0;
				antennaFillEvent(grew);
			}
			sePlay(true);
			yield return new WaitForSeconds(duration / 10);
		}
		// Points and money are saved only when the loop ends, not on every step.
		string key = grew ? "GREW_POINT" : "RECEPTION_POINT";
		PlayerPrefs.SetInt(key,antennaPoint[meter]);
		moneySave();
	}

	void antennaMeterDisplay(float value,bool grew,int index = -1){
		// Clamps the fraction to 0..1 and maps it onto local y from -351 (empty) to -129.3 (full),
		// since -351 + 221.7 = -129.3. index overrides the meter picked by grew, which is how
		// meters 2 and 3 are drawn.
		value = value < 0 ? 0 : value > 1 ? 1 : value;
		float y = -351 + 221.7f * value;
		int meter = grew ? 0 : 1;
		if(index != -1) meter = index;
		antennaMeterFill[meter].transform.localPosition = new Vector2(0,y);
	}

	void antennaFillEvent(bool grew){
		int meter = grew ? 0 : 1;
		// A grow fill empties the meter and fades in part level - 1; reaching level 7 opens the
		// reception tutorial. A reception fill sets meter 0 to full.
		if(grew){
			moveTo(antennaMeterFill[meter],0,-351,1,false);
			fadeSprite(antennaParts[level - 1],0,1,1,false);
			if(level == 7) tutorialCreate(true);
		}else moveTo(antennaMeterFill[0],0,-129.3f,1,false);
		// At level 7 the meter flips only from grow to reception, so reception stays active from
		// then on.
		if(level < 7 || antennaConditionGrew){
			antennaConditionGrew = !antennaConditionGrew;
			PlayerPrefs.SetInt("ANTENNA_CONDITION",antennaConditionGrew ? 0 : 1);
			PlayerPrefs.Save();
		}
		// A reception fill starts fetching a voice; a grow fill redraws after 1.1 s, once the 1 s
		// animations are done.
		if(!grew) receptionCoroutine = StartCoroutine(receptionStart());
		else Invoke("antennaSetup",1.1f); 
	}

	void voiceSetup(bool send = false){
		voiceGroup = send ? sendVoiceGroup : receptionVoiceGroup;
		voiceSendBool = send;
		voiceGroup.transform.localRotation = Quaternion.Euler(0,0,0);
		nowAngle = 0;
		viewerCondition = 0;
		// Split counts drop the trailing empty segment. Received lists get at least six slots, so
		// blank placeholders fill the wheel; sent lists get exactly their count. Three received
		// voices give six slots, three of them blank.
		string voice = send ? PlayerPrefs.GetString("SEND_VOICE",string.Empty) : PlayerPrefs.GetString("VOICE",string.Empty);
		if(send && sendVoiceWaveCroutine == null) sendVoiceWaveCroutine = StartCoroutine(sendWaveEffect());
		voiceArray = voice.Split('#');
		voiceLength = voiceArray.Length - 1;
		voiceList = voiceLength >= 6 || send ? new GameObject[voiceLength] : new GameObject[6];
		// Only the first seven slots are built here; voiceMove builds the rest as the wheel turns.
		int length = 7 >= voiceList.Length ? voiceList.Length : 7;
		for(int i = 0;i < length;i ++){
			voiceList[i] = voiceButtonCreate(i);
		}
		// The wheel starts at 240 degrees and rotates to 0 over 0.6 s, which is the delay
		// voiceViewer waits before reading input.
		voiceGroup.transform.localRotation = Quaternion.Euler(0,0,240);
		rotateTo(voiceGroup,0,0.6f,null);
		viewerCoroutine = StartCoroutine(voiceViewer());
	}

	GameObject voiceButtonCreate(int index){
		GameObject button = Instantiate(voiceButton);
		button.transform.SetParent(voiceGroup.transform);
		button.transform.localScale = Vector2.one;
		button.transform.localPosition = Vector2.zero;
		// Slot index sits at -20 * index degrees around the group's pivot, so the wheel turns 20
		// degrees per slot.
		button.transform.localRotation = Quaternion.Euler(0,0,0 - 20 * index);
		Button slotButton = button.GetComponentInChildren<Button>();
		// Slots holding a voice show its first 50 characters with @, |, full-width spaces and line
		// breaks removed, and open it on click. Placeholder slots lose their Button component.
		if(index < voiceLength){
			Text label = slotButton.GetComponentInChildren<Text>();
			int textLength = voiceArray[index].Length >= 50 ? 50 : voiceArray[index].Length;
			string text = voiceArray[index].Substring(0,textLength).Replace("@",string.Empty).Replace("|",string.Empty).Replace("　",string.Empty).Replace("\n",string.Empty);
			label.text = text;
			slotButton.onClick.AddListener(()=>voiceDisplay(index));
		}else Destroy(slotButton);
		return button;
	}

	IEnumerator voiceViewer(){
		yield return new WaitForSeconds(0.6f);
		while(true){
			// nowAngle adds the shortest signed change each frame, so it stays continuous past 360
			// even though localEulerAngles wraps.
			nowAngle += Mathf.DeltaAngle(nowAngle,voiceGroup.transform.localEulerAngles.z);
			if(Input.GetMouseButtonDown(0) || isTouch() == TouchPhase.Began){
				posX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
			}
			if(Input.GetMouseButton(0) || isTouch() == TouchPhase.Moved){
				float nowPosX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
				if(posX != nowPosX){
					// Dragging turns 8 degrees per world unit. Moves that would leave the range 0
					// to 20 * lastSlot are ignored; received lists allow at least 120 degrees,
					// sent lists stop at the last voice.
					float angle = nowAngle - 8 * (nowPosX - posX);
					int lastSlot = 6 < voiceLength ?  voiceLength - 1 : 6;
					lastSlot = voiceSendBool ? voiceLength - 1 : lastSlot;
					if(angle >= 0 && angle <= 20 * lastSlot){
						voiceGroup.transform.localRotation = Quaternion.Euler(0,0,angle);
					}
					posX = nowPosX;
				}
			}
			if(Input.GetMouseButtonUp(0) || isTouch() == TouchPhase.Ended){
				float nowPosX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
				// Release speed in degrees per second comes from the last frame's drag distance,
				// because posX is updated on every move.
				inertiaForce = (-5 * (nowPosX - posX)) / Time.deltaTime;
				inertia = true;
				inertiaPlus = inertiaForce > 0;
			}
			if(inertia){
				float angle = nowAngle + inertiaForce * Time.deltaTime;
				int lastSlot = 6 < voiceLength ?  voiceLength - 1 : 6;
				lastSlot = voiceSendBool ? voiceLength - 1 : lastSlot;
				if(angle >= 0 && angle <= 20 * lastSlot){
					voiceGroup.transform.localRotation = Quaternion.Euler(0,0,angle);
				}else{
					// Past either end, the wheel eases to the nearer limit over 0.1 s and inertia
					// stops.
					float endAngle = 0 <= angle ? 20 * lastSlot : 0;
					rotateTo(voiceGroup,endAngle,0.1f,null);
					inertia = false;
				}
				// Inertia loses 15 degrees per second each frame and stops once the force changes
				// sign.
				float registance = 15f;
				inertiaForce += inertiaPlus ? -registance : registance;
				if(inertiaForce > 0 != inertiaPlus) inertia = false;
			}
			// The slot under the pointer is floor(nowAngle / 20). Any change hands the step count
			// to voiceMove.
			int condition = Mathf.FloorToInt(nowAngle / 20);
			if(viewerCondition != condition){
				int distance = condition - viewerCondition;
				viewerCondition = condition;
				voiceMove(distance);
			}
			yield return 0;
		}
	}

	void voiceMove(int distance){
		// Keeps buttons alive only from slot viewerCondition - 6 to viewerCondition + 6. Moving
		// from slot 7 to 8 destroys slot 1 and creates slot 14; moving back destroys 14 and
		// recreates 1. Each skipped step is handled in turn.
		int dropSide = distance <= 0 ? 1 : -1;
		for(int i = 0;i < Mathf.Abs(distance);i ++){
			int dropIndex = viewerCondition + (7 + i) * dropSide;
			int createIndex = viewerCondition - (6 - i) * dropSide;
			if(0 <= dropIndex && dropIndex < voiceLength){
				Destroy(voiceList[dropIndex]);
				voiceList[dropIndex] = null;
			}
			if(0 <= createIndex && createIndex < voiceLength){
				voiceList[createIndex] = voiceButtonCreate(createIndex);
			}
		}
	}

	void voiceDisplay(int index){
		// Clicks are ignored for 1.1 s after opening a voice.
		if(!voiceButtonEnabled) return;
		voiceButtonEnabled = false;
		if(!voiceSendBool){
			// Antenna parts from index 4 up to level are dimmed to 0.27 for received voices; the
			// send antenna is dimmed to 0.5 for sent ones.
			if(level >= 5){
				for(int i = 4;i < level;i ++){
					fadeSprite(antennaParts[i],1,0.27f,1,false);
				}
			}
		}else fadeSprite(sendAntenna,1,0.5f,1,false);
		StopCoroutine(viewerCoroutine);
		fade(voiceGroup,1,0,1,false);
		int voiceCondition = voiceSendBool ? 1 : 0;
		// The scenario text goes to mainText[0] for received voices and mainText[1] for sent ones.
		GameObject.FindWithTag("Canvas").GetComponent<scenarioScript>().start(voiceArray[index],mainText[voiceCondition]);
		Invoke("voiceButtonDestroy",1.1f);
		Invoke("voiceButtonEnabledTrue",1.1f);
		isVoiceDisplay = true;
	}

	void voiceButtonEnabledTrue(){
		voiceButtonEnabled = true;
	}

	void voiceButtonDestroy(){
		// Destroys every button tagged voice and shows the group again, so the next voiceSetup
		// starts from an empty wheel.
		if(viewerCoroutine != null) StopCoroutine(viewerCoroutine);
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("voice");
		foreach(GameObject button in buttons) Destroy(button);
		fade(voiceGroup,0,1,0,false);
	}

	public void voiceBackButton(bool re = true){
		isVoiceDisplay = false;
		// Restores the alphas dimmed in voiceDisplay. With re true, the wheel is rebuilt for the
		// same list.
		if(!voiceSendBool){
			if(level >= 5){
				for(int i = 4;i < level;i ++){
					fadeSprite(antennaParts[i],0.27f,1,1,false);
				}
			}
		}else fadeSprite(sendAntenna,-1,1,1,false);
		Debug.Log("V");
		if(re) voiceSetup(voiceSendBool);
	}

	void robotSetup(){
		// Starts one spawn loop for each robot from index 0 up to the current robot level.
		for(int i = 0;i <= itemLevel[0];i ++){
			StartCoroutine(robotCoroutine(i));
		}
	}

	IEnumerator robotCoroutine(int index){
		while(true){
			// The normal interval is the span minus 1 plus a random 0 to 2 seconds, so the 3 s
			// robot spawns every 2 to 4 s. During the radio-wave boost the interval is a fifth of
			// the span.
			float duration = !song ? robotSpan[index] - 1 + random(2) : robotSpan[index] / 5;
			// While writing, no robot is created, but the loop keeps its timing.
			if(!writing) robotCreate(index);
			yield return new WaitForSeconds(duration);
		}
	}

	GameObject robotCreate(int index){
		GameObject robot = Instantiate(robots[index]);
		robot.transform.SetParent(GameObject.FindWithTag("robotGroup").transform);
		robot.transform.localScale = Vector2.one;
		robot.transform.localPosition = Vector2.zero;
		// Robots appear under robotGroup at a random tilt from -40 to 40 degrees, and each sprite
		// fades in over 1 s.
		robot.transform.localRotation = Quaternion.Euler(0,0,-40 + random(80));
		foreach(var child in robot.GetComponentsInChildren<SpriteRenderer>()) fadeSprite(child.gameObject,0,1,1,false);
		return robot;
	}

	public void radioWaveButton(){
		// A charged button starts the boost. Otherwise, during the reward window, the button goes
		// to the ad path.
		if(radioWaveEnbled){
			StartCoroutine(radioWave());
			radioWaveEnbled = false;
		}else if(adButtonBool) adsButton();
	}

	IEnumerator radioWave(){
		// Robot index 6 is the special boost robot. song speeds up all spawn loops for 20 + 5 *
		// radio level seconds, so level 2 runs 30 s.
		GameObject robot = robotCreate(6);
		song = true;
		moveTo(antennaMeterFill[2],0,-129.3f,0.5f,false);
		fade(radioWaveIcon,1,0,0.5f,false);
		yield return new WaitForSeconds(0.5f);
		int saveSecond = 0;
		float startTime = Time.time;
		float duration = 20 + 5 * itemLevel[1];
		float effectTime = 0;
		while(Time.time - startTime <= duration){
			// Meter 2 drains over the boost while its label counts the seconds down, and a wave
			// pulse starts every 2 s.
			antennaMeterDisplay(1 - (Time.time - startTime) / duration,true,2);
			int second = Mathf.CeilToInt(duration - (Time.time - startTime));
			if(saveSecond != second){
				string secondText = second.ToString();
				secondText = secondText.Length != 1 ? secondText : "0" + secondText;
				antennaMeterLabal[2].text = "00:" + secondText;
				saveSecond = second;
			}
			effectTime += Time.deltaTime;
			if(effectTime > 2){
				StartCoroutine(radioWaveEffect());
				effectTime = 0;
			}
			yield return 0;
		}
		// After the boost the special robot is removed, destroyed 1 s later, and song is cleared
		// before charging restarts.
		if(robot != null) robot.GetComponent<enemyClass>().removeRobot();
		antennaMeterLabal[2].text = "00:00";
		yield return new WaitForSeconds(1);
		Destroy(robot);
		song = false;
		StartCoroutine(chargeRestart());
	}

	IEnumerator radioWaveEffect(){
		// Each pulse plays its sound with the first or second ring, chosen about half the time
		// each.
		waveBool = random(2) > 1;
		float endScale = 15f;
		float startScale = 0.1f;
		if(waveBool) wavePlayer.Play();
		scaleTo(wave[0],endScale,endScale,0.6f,null);
		fadeSprite(wave[0],1,0,0.6f,false);
		yield return new WaitForSeconds(0.6f);
		scaleTo(wave[0],startScale,startScale,0,null);
		fadeSprite(wave[0],0,1,0,false);
		yield return 0;
		scaleTo(wave[0],endScale,endScale,0.9f,null);
		fadeSprite(wave[0],1,0,0.9f,false);
		if(!waveBool) wavePlayer.Play();
		yield return new WaitForSeconds(0.9f);
		scaleTo(wave[0],startScale,startScale,0,null);
		fadeSprite(wave[0],0,1,0,false);
	}

	IEnumerator chargeRestart(){
		int chargeStartBool = 0;
		chargeStart();
		if(Application.internetReachability != NetworkReachability.NotReachable){
			// The chance to offer an ad falls by 0.3 per ad shown in a row: 100%, 70%, 40%, 10%,
			// then none from four on. The roll happens only when online.
			float percent = 1 - (adsCount * 0.3f);
			int random = Random.Range (0, 10001);
			if(random <= 10000 * percent){
				// Case 2 (ads removed) skips the wait by setting adViewing. Case 1 waits up to 2 s
				// for a reward movie and opens the reward window. Case 0 is a normal 10-minute
				// charge and resets the ad count.
				if(adsless) chargeStartBool = 2;
				else{
					float addTime = 0f;
					while (addTime <= 2f) {
		                if (adfurikun.isPreparedMovieReward()) {
		                    chargeStartBool = 1;
		                    break;
		                }
						addTime+=Time.deltaTime;
		                yield return 0;
		            }
				}
	        }
		}
		if(chargeStartBool == 0){
			StartCoroutine("charge");
			adsCount = 0;
		}else if(chargeStartBool == 1){
			adsCount ++;
			isReward = StartCoroutine(reward());
		}else{
			adsCount++;
			adViewing = true;
			StartCoroutine("charge");
		}
		yield return 0;
	}

	void chargeStart(){
		chargeTime = UnbiasedTime.Instance.Now();
		PlayerPrefs.SetString("CHARGE_START_TIME",chargeTime.ToString());
		PlayerPrefs.Save();
	}

	IEnumerator charge(){
		// Start time is read from PlayerPrefs, so a charge carries on across restarts.
		chargeTime = System.DateTime.Parse(PlayerPrefs.GetString("CHARGE_START_TIME","2016/06/01 00:00:00"));
		antennaMeterDisplay(0,true,2);
		int duration = 10;
		System.TimeSpan chargeSpan = new System.TimeSpan(0,duration,0);
		while(true){
			// With adViewing set, the span becomes -1000 minutes, so the elapsed time already
			// exceeds it and the charge completes on this pass.
			if(adViewing){
				duration = -1000;chargeSpan = new System.TimeSpan(0,duration,0);
				adViewing = false;
			}
			System.TimeSpan span = UnbiasedTime.Instance.Now() - chargeTime;
			if(span < chargeSpan){
				// Four minutes in, the fill is 240/600 = 0.4, chargeSecond is 360 and the label
				// reads 06:00.
				antennaMeterDisplay((float)span.TotalSeconds / (duration * 60),true,2);
				chargeSecond = (duration * 60) - Mathf.RoundToInt((float)span.TotalSeconds);
				System.TimeSpan displaySpan = chargeSpan - span;
				string second = Mathf.FloorToInt((float)displaySpan.TotalSeconds % 60).ToString();
				second = second.Length != 1 ? second : "0" + second;
				string minute = Mathf.FloorToInt((float)displaySpan.TotalMinutes).ToString();
				minute = minute.Length != 1 ? minute : "0" + minute;
				antennaMeterLabal[2].text = minute + ":" + second;
				yield return new WaitForSeconds(1);
			}else{
				antennaMeterDisplay(1,true,2);
				radioWaveEnbled = true;
				antennaMeterLabal[2].text = string.Empty;
				fade(radioWaveIcon,0,1,0.5f,false);
				yield return 0;
				break;
			}
		}
	}

	IEnumerator reward(){
		// Opens a 16 s window in which the radio button plays a reward ad. When it lapses, a
		// normal charge starts from the time saved by chargeRestart.
		antennaMeterLabal[2].text = string.Empty;
		moveTo(antennaMeterFill[2],0,-129.3f,0.5f,false);
		fade(rewardIcon,0,1,0.5f,false);
		yield return new WaitForSeconds(0.5f);
		adButtonBool = true;
		float startTime = Time.time;
		float duration = 16;
		while(Time.time - startTime <= duration){
			antennaMeterDisplay(1 - (Time.time - startTime) / duration,true,2);
			yield return 0;
		}
		adButtonBool = false;
		fade(rewardIcon,1,0,0.3f,false);
		StartCoroutine("charge");
		adsCount = 0;
		PlayerPrefs.Save();
	}

	void adsButton(){
		// Stops the reward window before playing. adsSuccess then sets adViewing and adsClose
		// restarts charge, which completes at once.
		if(adfurikun.isPreparedMovieReward()){
			adButtonBool = false;
			StopCoroutine(isReward);
			fade(rewardIcon,1,0,0,false);
			ads ();
		}
	}

	void ads ()
    {
        if (adfurikun.isPreparedMovieReward()) {
            adfurikun.playMovieReward();
        }
    }

	public void adsSuccess (){
		adViewing = true;
	}

	public void adsFiled (){
		adViewing = false;
	}

	public void adsClose(){
		StartCoroutine("charge");
	}

	public void sePlay(bool grew = false){
		// Every call asks for one more sound. If no loop is running, one starts with clip 0 every
		// 0.01 s, or with clip 1 every 0.05 s for meter filling.
		sePlayEnabled = true;
		if(!isSe){
			seSpan = !grew ? 0.01f : 0.05f;
			StartCoroutine(sePlaySetup(!grew ? seArray[0] : seArray[1]));
		}
	}

	IEnumerator sePlaySetup(AudioClip clip){
		playlength ++;
		isSe = true;
		foreach(AudioSource player in getSePlayers) player.clip = clip;
		// Plays only while new requests keep arriving between ticks. Players rotate through
		// indexes 0 to 5 so overlapping sounds are not cut off, so at least six players are
		// needed.
		while(sePlayEnabled){
			sePlayEnabled = false;
			getSePlayers[seCount].Play();
			seCount ++;
			seCount = 5 >= seCount ? seCount : 0;
			playlength --;
			yield return new WaitForSeconds(seSpan);
		}
		isSe = false;
	}

	void sendAntennaSetup(){
		// Once the send antenna is unlocked, it and its send button are shown. The label and fill
		// come from the saved points.
		if(sendAntennaLevel > 0){
			fadeSprite(sendAntenna,0,1,0,false);
			fadeSprite(sendAntenna.transform.GetChild(0).gameObject,0,0.35f,0,false);
			fade(sendVoiceButton,0,1,0,false);
		}
		antennaMeterLabal[3].text = (sendAntennaNeedPoint[sendAntennaLevel] - sendAntennaPoint).ToString();
		antennaMeterDisplay((float)sendAntennaPoint / sendAntennaNeedPoint[sendAntennaLevel],true,3);
	}

	public void sendAntennaButton(bool up){
		// Unlike the receiving meters, this button has no guard on wait or meter state.
		isAntennaButton = up;
		if(up) StartCoroutine("sendAntennaGrew");
	}

	IEnumerator sendAntennaGrew(){
		float duration = 0.1f;
		float maxDuration = 3.0f;
		int meter = 3;
		// Cost 21800 gives ceil(72.67) = 73 points per step, about 3 s for a full fill.
		int value = Mathf.CeilToInt(sendAntennaNeedPoint[sendAntennaLevel] * (duration / maxDuration) / 10);
		while(isAntennaButton){
			if(money <= 0){
				isAntennaButton = false;
				break;
			}
			int difference = sendAntennaNeedPoint[sendAntennaLevel] - sendAntennaPoint;
			int thisValue = difference >= value ? value : difference;
			thisValue = money >= thisValue ? thisValue : money;
			sendAntennaPoint += thisValue;
			money -= thisValue;
			difference = sendAntennaNeedPoint[sendAntennaLevel] - sendAntennaPoint;
			antennaMeterLabal[meter].text = difference.ToString();
			moneyLabel.text = money.ToString();
			antennaMeterDisplay((float)sendAntennaPoint / sendAntennaNeedPoint[sendAntennaLevel],true,meter);
			if(difference <= 0){
				isAntennaButton = false;
				// The fill event runs before the level rises, so the first fill plays the unlock
				// sequence and later fills open the writing screen.
				sendAntennaFillEvent(sendAntennaLevel == 0);
				if(sendAntennaLevel == 0){
					sendAntennaLevel ++;
					PlayerPrefs.SetInt("SEND_ANTENNA_LEVEL",sendAntennaLevel);
				}
				sendAntennaPoint = 0;
			}
			sePlay(true);
			yield return new WaitForSeconds(duration / 10);
		}
		PlayerPrefs.SetInt("SEND_ANTENNA_POINT",sendAntennaPoint);
		moneySave();
	}

	void sendAntennaFillEvent(bool grew){
		// Empties meter 3. The first fill reveals the antenna and runs firstSend; later fills go
		// to sendTransit. The label shows the full cost after 1.3 s.
		moveTo(antennaMeterFill[3],0,-351,1,false);
		if(grew){
			fadeSprite(sendAntenna,0,1,1,false);
			fadeSprite(sendAntenna.transform.GetChild(0).gameObject,0,0.15f,1,false);
			StartCoroutine("firstSend");
		}else{
			StartCoroutine("sendTransit");
		}
		Invoke ("afterSendAntennaFillEvent", 1.3f);
	}

	void afterSendAntennaFillEvent(){
		antennaMeterLabal[3].text = sendAntennaNeedPoint[sendAntennaLevel].ToString();
	}

	IEnumerator firstSend(){
		// A full-screen panel covers the transition to the writing screen and is removed 0.5 s
		// after it starts; then the send tutorial opens.
		Image panel = new GameObject().AddComponent<Image>();
		panel.transform.SetParent(GameObject.FindWithTag("Canvas").transform);
		panel.rectTransform.sizeDelta = new Vector2(1280.0f,720.0f);;
		panel.transform.localScale = Vector2.one;
		moveTo(panel.gameObject,0,0,0,false);
		panel.transform.SetAsLastSibling();
		fade(panel.gameObject,1,0,0,false);
		yield return new WaitForSeconds(1f);
		StartCoroutine(sendTransit());
		yield return new WaitForSeconds(0.5f);
		Destroy(panel);
		tutorialCreate(false);
	}

	void writingSetup(){
		// Writing UI is placed under planetUi rotated 90 degrees, and the send antenna is dimmed
		// to half.
		GameObject writingGroup = Instantiate(writingGroupPrefab);
		writingGroup.transform.SetParent(planetUi.transform);
		writingGroup.transform.localScale = Vector2.one;
		writingGroup.transform.localPosition = Vector2.zero;
		writingGroup.transform.localRotation = Quaternion.Euler(0,0,90);
		fadeSprite(sendAntenna,1,0.5f,0.5f,false);
	}

	public void send(string voice){
		// Keeps the coroutine handle so sendError can stop the upload.
		sendCoroutine = StartCoroutine(sendSetup(voice));
		noise.transform.GetChild(0).GetComponent<AudioSource>().Play();
	}

	IEnumerator sendSetup(string voice){
		if(Application.internetReachability != NetworkReachability.NotReachable){
			int length = -1;
			bool waitNCMB = true;
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("Voice");
		    query.Limit = 1;
		    query.OrderByDescending("number");
		    // Reads the highest number, then saves the new voice as number + 1 with the player's
		    // ID. The wait below ends only when the save succeeds; any error runs sendError
		    // instead.
		    query.FindAsync ((List<NCMBObject> objList ,NCMBException e) => {
		        if (e != null) StartCoroutine(sendError());
		        else {
		            foreach (NCMBObject obj in objList) {
						// 取得成功時の処理
						length = int.Parse(obj["number"].ToString());
						NCMBObject newVoice = new NCMBObject("Voice");
						newVoice.Add("voice",voice);
						newVoice.Add("number",length + 1);
						newVoice.Add("id",PlayerPrefs.GetInt("ID"));
						newVoice.SaveAsync((NCMBException error) => {
							if(error != null) StartCoroutine(sendError());
							else{
								waitNCMB = false;
				                Debug.Log (voice);
							}
				        });
		            }
		        }
		    });
			while(waitNCMB) yield return 0;
			// A sent voice is put in front of SEND_VOICE in the same '#'-joined form as VOICE,
			// then the keyboard is told the send finished.
			PlayerPrefs.SetString("SEND_VOICE",voice + "#" + PlayerPrefs.GetString("SEND_VOICE",string.Empty));
			PlayerPrefs.Save();
			GameObject.FindWithTag("keybord").GetComponent<keybordScript>().sendEvent();
		}
		else StartCoroutine(sendError());
	}

	IEnumerator sendError(){
		// Re-enables the keyboard's send button, stops the upload, and slides the error label from
		// x 830 to 480, back after 4 s.
		GameObject.FindWithTag("error").GetComponent<Text>().text = "えらー\nおふらいん\u3000もしくは\nどうしようもない\u3000なにか";
		GameObject.FindWithTag("keybord").GetComponent<keybordScript>().sendButtonEnabled = true;
		StopCoroutine(sendCoroutine);
		moveTo(GameObject.FindWithTag("error"),830,38,0,false);
		moveTo(GameObject.FindWithTag("error"),480,38,0.6f,false);
		yield return new WaitForSeconds(4);
		moveTo(GameObject.FindWithTag("error"),830,38,0.6f,false);
	}

	public void sendCancel(){
		// As with receptionCancel, the meter is left one point short and one coin is returned, so
		// one more point restarts the send.
		sendAntennaPoint = sendAntennaNeedPoint[sendAntennaLevel] - 1;
		money ++;
		PlayerPrefs.SetInt("SEND_ANTENNA_POINT",sendAntennaPoint);
		moneySave();
		sendAntennaSetup();
	}

	void sendVoiceSetup(){
		voiceSetup(true);
	}

	IEnumerator sendWaveEffect(){
		// A new pulse starts every 3 s until sendVoiceBackSetup stops this loop.
		while(true){
		StartCoroutine(sendRadioWaveEffect());
			yield return new WaitForSeconds(3);
		}
	}

	IEnumerator sendRadioWaveEffect(){
		float endScale = 5.3f;
		float startScale = 0.032f;
		float duration1 = 1f;
		float duration2 = 1.5f;
		// Two rings of wave[1], 1 s and then 1.5 s, each reset to the small scale afterwards.
		scaleTo(wave[1],endScale,endScale,duration1,null);
		fadeSprite(wave[1],1,0,duration1,false);
		yield return new WaitForSeconds(duration1);
		scaleTo(wave[1],startScale,startScale,0,null);
		fadeSprite(wave[1],0,1,0,false);
		yield return 0;
		scaleTo(wave[1],endScale,endScale,duration2,null);
		fadeSprite(wave[1],1,0,duration2,false);
		yield return new WaitForSeconds(duration2);
		scaleTo(wave[1],startScale,startScale,0,null);
		fadeSprite(wave[1],0,1,0,false);
	}

	void itemSetup(){
		for(int i = 0;i < itemLevel.Length;i ++){
			int[] prices = i == 0 ? enemyLevelPrice : radioWavePrice;
			// Price is the table entry at the current level; -1 shows MAX.
			itemPrice[i] = prices[itemLevel[i]];
			itemPriceText[i].text = itemPrice[i] != -1 ? itemPrice[i].ToString() : "MAX";
		}
		// Slot 2 holds -1 once ads are removed, otherwise 0; its label is set by itemCheck.
		if(adsless){
			itemPriceText[2].text = "MAX";
			itemPrice[2] = -1;
		}
		else itemPrice[2] = 0;
	}

	IEnumerator itemCheck(){
		while(true){
			// Every 0.5 s, maxed or unaffordable items fade to 0.7 and others to 1. The ad-removal
			// button dims and reads MAX once adsless. The starting states in itemAlphaCondition
			// mean no fade runs until something differs.
			yield return new WaitForSeconds(0.5f);
			for(int item = 0;item < 2;item ++){
				bool itemEnabled = false;
				if(itemPrice[item] != -1 && itemPrice[item] <= money) itemEnabled = true;
				if(itemAlphaCondition[item] != itemEnabled){
					float alpha = itemEnabled ? 1 : 0.7f;
					fade(itemButtonObject[item],0,alpha,0,false);
					itemAlphaCondition[item] = itemEnabled;
				}
			}
			if(itemAlphaCondition[2] != adsless){
				float alpha = adsless ? 0.7f :1;
				fade(itemButtonObject[2],0,alpha,0,false);
				itemPriceText[2].text = !adsless ? "￥240" : "MAX";
				itemAlphaCondition[2] = adsless;
			}
		}
	}

	public void itemButton(int num){
		// Items 0 and 1 are bought with money. Item 2 is ad removal, ignored once owned; higher
		// numbers go to the consumable purchase.
		if(num >= 2){
			if(num == 2 && adsless) return;
			buyPurchase(num);
		}else buyItem(num);
	}

	void buyItem(int item){
		// A maxed or unaffordable item does nothing.
		if(itemPrice[item] == -1) return;
		if(money < itemPrice[item]) return;
		GameObject.FindWithTag("Target").GetComponent<AudioSource>().Play();
		itemLevel[item] ++;
		money -= itemPrice[item];
		moneyLabel.text = money.ToString();
		moneySave();
		string key = item == 0 ? "ENEMY_LEVEL" : "RADIOWAVE_LEVEL";
		PlayerPrefs.SetInt(key,itemLevel[item]);
		PlayerPrefs.Save();
		// A robot upgrade starts the spawn loop for the newly unlocked index; the first upgrade
		// costs 50 and starts robot 1.
		if(item == 0) StartCoroutine(robotCoroutine(itemLevel[0]));
		itemSetup();
	}

	void buyPurchase(int num){
		if(num == 2) GameObject.FindWithTag("purchaser").GetComponent<Purchaser>().BuyNonConsumable();
		else GameObject.FindWithTag("purchaser").GetComponent<Purchaser>().BuyConsumable();
	}

	public void transit(int page){
		StartCoroutine(transitSetup(page));
	}

	IEnumerator transitSetup(int page){
		// Pages map to 0, 90, 180 and 270 degrees. The planet and UI turn together, and the money
		// source turns the opposite way over 1.2 s.
		float angle = page == 0 ? 0 : page == 1 ? 90 : page == 2 ? 180 : 270;
		rotateTo(gameObject,angle,0.5f,curve);
		rotateTo(planetUi,angle,0.5f,curve);
		rotateTo(moneySource,-angle,1.2f,curve);
		int beforeCondition = condition;
		condition = page;
		switch(page){
			case 0:
			// Leaving page 1 for page 0 or 2 brings back the banner and bgm[0], and after 0.5 s
			// restarts writing. Entering page 1 ends writing, crediting the parts earned
			// meanwhile, and hides the banner after 0.5 s.
			if(beforeCondition == 1){
				requestBanner();
				bgmFade(bgmPlayer,0.5f,bgm[0],true);
			}
			break;
			case 1: writingOff();
			bgmFade(bgmPlayer,0.5f,bgm[1],true);break;
			case 2:
			if(beforeCondition == 1){
				requestBanner();
				bgmFade(bgmPlayer,0.5f,bgm[0],true);
			}
			break;
			case 3:break;
		}
		yield return new WaitForSeconds(0.5f);
		switch(page){
			case 0:
			// Each arrival on page 0 may show an interstitial, through the every-third counter.
			StartCoroutine(randomInterstitial());
			if(beforeCondition == 1) writingOn();break;
			case 1:bannerDestroy();
			break;
			case 2:
			if(beforeCondition == 1) writingOn();
			break;
			case 3:break;
		}
	}

	public void voiceTransit(){
		// Slides to the voice view, switches to bgm[2], and builds the received-voice wheel when
		// the slide ends.
		StartCoroutine(voiceTransitSetup());
		bannerDestroy();
	}

	IEnumerator voiceTransitSetup(){
		float duration = 0.5f;
		moveTo(gameObject,0,-29.66f,duration,false,curve);
		moveTo(back,0,-10.36f,duration,false,curve);
		moveTo(planetUi,0,-2137f,duration,false,curve);
		bgmFade(bgmPlayer,duration,bgm[2],true);
		yield return new WaitForSeconds(duration);
		voiceSetup();
	}

	public void voiceBack(){
		StartCoroutine(voiceBackSetup());
		// An open voice's scenario is stopped before going back.
		if(isVoiceDisplay) GameObject.FindWithTag("Canvas").GetComponent<scenarioScript>().scenarioStop(false);
	}

	IEnumerator voiceBackSetup(){
		float duration = 0.5f;
		moveTo(gameObject,0,-19.3f,duration,false,curve);
		moveTo(back,0,0,duration,false,curve);
		moveTo(planetUi,0,-1390,duration,false,curve);
		fade(voiceGroup,1,0,0.3f,false);
		bgmFade(bgmPlayer,duration,bgm[0],true);
		yield return new WaitForSeconds(duration);
		// Antenna parts from index 4 up fade back in after voiceDisplay dimmed them, then the
		// wheel is cleared and the banner returns.
		if(level >= 5){
			for(int i = 4;i < level;i ++){
				fadeSprite(antennaParts[i],-1,1,1,false);
			}
		}
		voiceButtonDestroy();
		fade(voiceGroup,0,1,0,false);
		requestBanner();
	}

	IEnumerator sendTransit(){
		// Hides the banner, slides to the voice-view offsets, then builds the writing UI.
		bannerDestroy();
		float duration = 0.5f;
		moveTo(gameObject,0,-29.66f,duration,false,curve);
		moveTo(back,0,-10.36f,duration,false,curve);
		moveTo(planetUi,0,-2137f,duration,false,curve);
		yield return new WaitForSeconds(duration);
		writingSetup();
	}

	public void sendBack(){
		// Returns to the main view at once, with no coroutine, and restores the send antenna's
		// alpha.
		float duration = 0.5f;
		moveTo(gameObject,0,-19.3f,duration,false,curve);
		moveTo(back,0,0,duration,false,curve);
		moveTo(planetUi,0,-1390,duration,false,curve);
		fadeSprite(sendAntenna,0.5f,1,duration,false);
		requestBanner();
	}

	public void sendVoiceTransit(){
		// Only reachable once the send antenna is unlocked.
		if(sendAntennaLevel < 1) return;
		StartCoroutine(sendVoiceTransitSetup());
		bannerDestroy();
	}

	IEnumerator sendVoiceTransitSetup(){
		float duration = 0.7f;
		moveTo(gameObject,0,-35.2f,duration,false,curve);
		moveTo(back,0,-15.9f,duration,false,curve);
		moveTo(planetUi,0,-2535,duration,false,curve);
		fade(sendVoiceBackButton,0,1,duration,false);
		fadeSprite(sendAntenna,-1,1,duration,false);
		yield return new WaitForSeconds(duration);
		sendVoiceSetup();
	}

	public void sendVoiceBack(){
		StartCoroutine(sendVoiceBackSetup());
		if(isVoiceDisplay) GameObject.FindWithTag("Canvas").GetComponent<scenarioScript>().scenarioStop(false);
	}

	IEnumerator sendVoiceBackSetup(){
		float duration = 0.5f;
		moveTo(gameObject,0,-19.3f,duration,false,curve);
		moveTo(back,0,0,duration,false,curve);
		moveTo(planetUi,0,-1390,duration,false,curve);
		fade(voiceGroup,1,0,0.3f,false);
		fade(sendVoiceBackButton,1,0,duration,false);
		// Stops the pulse loop started by voiceSetup and clears the handle, so the next visit can
		// start it again.
		if(sendVoiceWaveCroutine != null){
			StopCoroutine(sendVoiceWaveCroutine);
			sendVoiceWaveCroutine = null;
		}
		yield return new WaitForSeconds(duration);
		fadeSprite(sendAntenna,-1,1,1,false);
		voiceButtonDestroy();
		fade(voiceGroup,0,1,0,false);
		requestBanner();
	}

	void cloudSetup(){
		GameObject[] cloudPrefabs = Resources.LoadAll<GameObject>("Prefabs/cloud");
		// Clouds are placed every 7 to 12 degrees until 360, which gives 30 to 52 clouds. One
		// random value sets the size (0.1 to 0.5), height (13 to 19), alpha (40 to 240 of 255) and
		// speed (1 to 2).
		float angle = 0;
		float random = 0;
		while(angle < 360){
			random = Random.Range(0,101) / 100f;
			float size = 0.1f + 0.4f * random;
			// Clouds higher than 18, which means random above 5/6, get a negative y scale.
			float sizeY = 13 + 6 * random > 18 ? -size : size;
			float speed = 1 + 1 * random;
			GameObject cloudobj = Instantiate(cloudPrefabs[Random.Range(0,cloudPrefabs.Length)]);
			cloudobj.transform.SetParent(GameObject.FindWithTag("planet").transform);
			cloudobj.transform.localPosition = Vector2.zero;
			cloudobj.transform.localScale = Vector2.one;
			GameObject cloud = cloudobj.transform.GetChild(0).gameObject;
			cloud.transform.localScale = new Vector2(size,sizeY);
			cloud.transform.localPosition = new Vector2(0,13 + 6 * random);
			cloud.GetComponent<SpriteRenderer>().color = new Color(0,0,0,(40 + 200 * random) / 255f);
			cloudobj.GetComponent<cloudKeepMove>().defaultSpeed = speed;
			cloudobj.GetComponent<cloudKeepMove>().rotate = angle;
			angle += 7 + 5 * (Random.Range(0,101) / 100f);
		}
	}

	IEnumerator keepNoise(){
		while(true){
			// Loops forever: picks one of three clips, ramps the volume from 0 to up to 0.7 over 1
			// to 11 s, holds 3 to 10 s while fading, and one time in three plays the child source
			// and pauses 3 s.
			noise.clip = noiseClip[Random.Range(0,3)];
			noise.volume = 0;
			noise.Play();
			float duration = 1 + random(10);
			fadeAudio(noise,noise.volume,random(0.7f),duration,null);
			yield return new WaitForSeconds(duration);
			duration = 3 + random(7);
			bgmFade(noise,duration / 5,null,false);
			yield return new WaitForSeconds(duration);
			if(random(3) < 1){
				noise.transform.GetChild(0).GetComponent<AudioSource>().Play();
				yield return new WaitForSeconds(3);
			}
		}
	}

	void tutorialCreate(bool reception,string prefabName = null){
		// Loads Prefabs/receptionTutorial or Prefabs/sendTutorial, or prefabName when given,
		// centred on the Canvas.
		string path = reception ? "receptionTutorial" : "sendTutorial";
		path = prefabName == null ? path : prefabName;
		GameObject tutorial = Instantiate(Resources.Load<GameObject>("Prefabs/" + path));
		tutorial.transform.SetParent(GameObject.FindWithTag("Canvas").transform);
		tutorial.transform.localScale = Vector2.one;
		tutorial.transform.localPosition = Vector2.zero;
	}

	void writingOn(){
		// Writing does not start during the boost. Its start time is what autoRobotWar(true)
		// measures when writingOff ends it.
		if(writing || song) return;
		writing = true;
		writingStartTime = UnbiasedTime.Instance.Now();
	}

	void writingOff(){
		if(!writing) return;
		writing = false;
		autoRobotWar(true);
	}

	void OnApplicationPause(bool pauseStatus){
		// Pausing saves the time and money and freezes timeScale. Resuming reloads the larger
		// saved amount and credits the time away.
		if(pauseStatus){
			PlayerPrefs.SetString("PAUSE_TIME",UnbiasedTime.Instance.Now().ToString());
			moneySave();
			pause = true;
			Time.timeScale = 0;
		}else{
			Time.timeScale = 1;
			money = PlayerPrefs.GetInt("MONEY",0);
			int money2 = PlayerPrefs.GetInt("MONEY2",0);
			money = money >= money2 ? money : money2;
			if(pause) autoRobotWar();
			// The writing start is reset after resume, so the time already credited here is not
			// counted again by writingOff.
			if(writing) writingStartTime = UnbiasedTime.Instance.Now();
		}
	}

	void autoRobotWar (bool writingAuto = false)
	{
		string pauseTimeString = PlayerPrefs.GetString("PAUSE_TIME",string.Empty);
		// Without a saved pause time, only the writing path continues.
		if(pauseTimeString == string.Empty && !writingAuto) return;
		System.DateTime pauseTime = writingAuto ? writingStartTime : System.DateTime.Parse(pauseTimeString);
		System.TimeSpan pauseSpan = UnbiasedTime.Instance.Now() - pauseTime;
		// Credited time is capped at 1500 plus a random 0 to 600 seconds.
		float builtSecond = Mathf.Min((float)pauseSpan.TotalSeconds,1500 + random(600));
		int alldropPoint = 0;
		// Each unlocked robot adds elapsed / span * pausePoint / 3. For example, 600 s with robot
		// level 0 gives 600 / 3 * 2.5 / 3 = 166.67, floored to 166.
		for(int i = 0;i <= itemLevel[0];i ++){
			float calcuDropPoint = builtSecond / robotSpan[i];
			calcuDropPoint *= pausePoint[i] / 3;
			alldropPoint += Mathf.FloorToInt(calcuDropPoint);
		}
		int dropNum = dropPartsCapacity - dropPartsLength;
		// Only the free room under capacity is spawned. The overflow becomes money only on resume
		// from a pause, not at launch and not for writing.
		if(dropNum < alldropPoint){
			if(!writingAuto && pause)money += alldropPoint - dropNum;
		}else dropNum = alldropPoint;
		Transform group = GameObject.FindWithTag("robotGroup").transform;
		while(0 < dropNum){
			// Picks among the first robot level + 1 sheets, three sprites each; robot level 1
			// picks one of six sprites.
			int partsIndex = Random.Range(0,3 * (itemLevel[0] + 1));
			GameObject partsobj = Instantiate(partsPrefab);
			GameObject parts = partsobj.transform.GetChild(0).gameObject;
			partsobj.transform.SetParent(group);
			partsobj.transform.localPosition = Vector2.zero;
			partsobj.transform.localScale = Vector2.one;
			parts.transform.localPosition = new Vector2(0,13 + random(4));
			partsobj.transform.localRotation = Quaternion.Euler(0,0,-40 + random(80));
			parts.GetComponent<SpriteRenderer>().sprite = dropPartsSprites[partsIndex / 3][partsIndex % 3];
			dropNum --;
		}
	}

	void OnApplicationQuit(){
		// The quit time is read at the next launch as the pause time to credit.
		PlayerPrefs.SetString("PAUSE_TIME",UnbiasedTime.Instance.Now().ToString());
		moneySave();
		adfurikun.disposeResource();
	}

	public void tweetButton ()
    {
		// With storage permission, the share includes a screenshot, unless permission was only
		// granted through this session's request. Without permission, the dialog comes first.
		if(UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE)){
			if(permissionChange) noImageTweetSetup();
			else StartCoroutine(tweetSetup());
		}else StartCoroutine(permissionAlert());
    }

	IEnumerator permissionAlert(){
		tutorialCreate(true,"permissionAlert");
		yield return 0;
		while(GameObject.FindWithTag("permission") != null) yield return 0;
		// Both outcomes share text only; granting also sets permissionChange so later shares skip
		// the image.
		UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE,()=> {permissionChange = true;noImageTweetSetup();},()=> {noImageTweetSetup();});
	}

	IEnumerator tweetSetup ()
    {
		// The camera button is hidden so it stays out of the capture and shown again after
		// sharing.
		fade(cameraButton,1,0,0,false);
        string imagePath  = Application.persistentDataPath + "/screenShot.png";
		bool storageEnabled = true;
		// After a recorded share, the old screenshot is deleted before the new one is written, and
		// TWEET is not written again.
		if(PlayerPrefs.GetInt("TWEET",0) != 0){
			System.IO.File.Delete(imagePath);
			storageEnabled = false;
		}
        StartCoroutine(screenShot(imagePath));
        yield return new WaitForEndOfFrame ();
		string[] link = new string[]{"http://store-ios.example/app","http://store-android.example/app"};
		string text = tweetText();
		// The level text is followed by a hashtag and two store links.
		text += "\n#ひとりぼっち惑星\n【あいほん】" + link[0] + " \n【あんどろ】" + link[1];
		string url = string.Empty;
		Debug.Log(text);
		SocialConnector.Share (text, url, imagePath);
		if(storageEnabled){
			PlayerPrefs.SetInt("TWEET",1);
			PlayerPrefs.Save();
		}
		fade(cameraButton,0,1,0,false);
    }

	void noImageTweetSetup (bool noImage = false)
    {
		string[] link = new string[]{"http://store-ios.example/app","http://store-android.example/app"};
		string text = tweetText();
		text += "\n#ひとりぼっち惑星\n【あいほん】" + link[0] + " \n【あんどろ】" + link[1];
		string url = string.Empty;
		Debug.Log(text);
		SocialConnector.Share (text, url);
    }

	string tweetText ()
    {
		// One line per level 0 to 6. From level 7 on, the choice depends on whether the send
		// antenna is unlocked.
		switch(level){
			case 0:return "きょう\u3000も\u3000ひとりぼっち";
		    case 1:return "あした\u3000も\u3000また\u3000ひとりぼっち";
		    case 2:return "いつから\u3000ひとりぼっち";
		    case 3:return "まだ\u3000ひとりぼっち";
		   	case 4:return "こうして\u3000ひとりぼっち";
		    case 5:return "ひとりぼっち\u3000と\u3000ひとりぼっち";
		    case 6:return "ひとりぼっち\u3000に\u3000なりたかった";
		    default:
			if(sendAntennaLevel == 0) return "ぼくたち\u3000は\u3000ひとりぼっち";
			else return "ひとりぼっち\u3000は\u3000さみしい\u3000から";
		}
    }

	IEnumerator screenShot (string imagePath)
    {
        yield return new WaitForEndOfFrame ();
        Texture2D tex = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels (new Rect (0, 0, tex.width, tex.height), 0, 0);
		// Scale drops by 0.05 until the width fits in 1024. A 1920-wide screen stops at 0.5,
		// giving 960 pixels.
		float scale = 1;
		while(Mathf.RoundToInt(Screen.width * scale) > 1024) scale -= 0.05f;
        TextureScale.Bilinear(tex, Mathf.RoundToInt(Screen.width * scale), Mathf.RoundToInt(Screen.height * scale));
		tex.Apply();
        byte[] pngData = tex.EncodeToPNG ();
        System.IO.File.WriteAllBytes (imagePath, pngData);
		Destroy(tex);
    }

	public void requestBanner(){
		// The first call creates and loads a bottom banner. Later calls only show the existing
		// one, and ad-free builds skip it.
		if(adsless) return;
		if(adsFirst){
			string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
			bannerView = new GoogleMobileAds.Api.BannerView(adUnitId, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);
			GoogleMobileAds.Api.AdRequest.Builder builder = new GoogleMobileAds.Api.AdRequest.Builder();
			GoogleMobileAds.Api.AdRequest request = builder.Build();
			bannerView.LoadAd(request);
			adsFirst = false;
		}
		if(bannerView != null) bannerView.Show();
	}

	public void bannerDestroy(){
		// Hides rather than destroys, so requestBanner can show the same view again.
		if(bannerView != null) bannerView.Hide();
	}

	IEnumerator randomInterstitial(){
		yield return new WaitForSeconds(0.5f);
		if(!tutorial && !adsless){
			// Counts 0, 3, 6 and so on show the ad if it has loaded, and a fresh one is requested
			// 0.5 s later.
			if(interstitialSwitch % 3 == 0){
				if(interstitial.IsLoaded()){
					isInterstitialClose = true;
					interstitial.Show();
				}
				yield return new WaitForSeconds(0.5f);
				requestInterstitial();
			}
			interstitialSwitch ++;
		}
	}

	void requestInterstitial(){
		if(adsless) return;
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		// The previous interstitial, shown or not, is destroyed before a new one is loaded.
		if(interstitial != null) interstitial.Destroy();
		interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);
		GoogleMobileAds.Api.AdRequest.Builder builder = new GoogleMobileAds.Api.AdRequest.Builder();
		GoogleMobileAds.Api.AdRequest request = builder.Build();
		interstitial.LoadAd(request);
		// Resets the close flag along with the new load.
		isInterstitialClose = false;
	}

	private float random(float value){
		// Returns value times a fraction from 0 to 1 in steps of 1/10000, both ends included;
		// random(80) gives 0 to 80.
		return value * (Random.Range(0,10001) / 10000f);
	}
}
