using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds all scenario state as fields on one MonoBehaviour. Panels are shown and hidden by sibling
/// order: SetAsLastSibling draws a panel over its siblings and SetAsFirstSibling draws it under
/// them.
/// </summary>
public class scenarioScript : MonoBehaviour
{
    /// <summary>
    /// Easing used by every generic tween, fade, BGM fade and portrait fade. The default maps the
    /// elapsed fraction 0..1 straight to 0..1, so half the duration gives half the change.
    /// </summary>
    public AnimationCurve nomalAnimationCurve = AnimationCurve.Linear(0,0,1,1);
    /// <summary>
    /// Name of the scenario being played. It goes into the read markers and the save slot, and
    /// jump, fork and select lines replace it.
    /// </summary>
    public string novelName = "0";
    public string testScenarioName;
    /// <summary>
    /// BACK through LETTERBOX hold the state strings that save() writes out. Each setup method
    /// updates its own string, and load() puts them all back to these values before rebuilding.
    /// </summary>
    string BACK = "0";
    string BGM = "00";
    string NAME = "00";
    string TACHIELENGTH = "00";
    string TACHIE1 = "00";
    string TACHIE2 = "00";
    string TACHIE3 = "00";
    string WEATHER = "00";
    string CONDITION = "00";
    string LETTERBOX = "00";
    /// <summary>
    /// Concatenated markers of the form &lt;novelName:line&gt;, added by unreadSetup and stored
    /// under READDATA on every save.
    /// </summary>
    string readData = string.Empty;
    bool unread = true;
    string setupText = string.Empty;
    /// <summary>
    /// Alpha each portrait slot should return to, recorded by setTachieAlpha. zoomBackCoroutine
    /// fades the slots back up to these values after the zoom.
    /// </summary>
    float Tachie1Alpha = 1;
    float Tachie2Alpha = 1;
    float Tachie3Alpha = 1;
    [System.NonSerialized] public string editName;
    [System.NonSerialized] public string editBoyName;
    [System.NonSerialized] public string editChapterNumber;

    public Canvas canvas;
    public RectTransform canvasRect;
    public RectTransform BackRectTransform;
    public Text MainText;
    public Image back;
    public Image instantBack;
    public GameObject Back;
    public GameObject InstantBack;
    public Image tachie1;
    public Image tachie2;
    public Image tachie3;
    public GameObject Tachie1;
    public GameObject Tachie2;
    public GameObject Tachie3;
    public GameObject TextFrame;
    public GameObject NameFrame;
    public Image nameFrame;
    public Text nameText;
    public AudioSource bgmPlayer;
    public AudioSource sePlayer;
    public AudioSource cvPlayer;
    public GameObject frontGroup;

    /// <summary>
    /// Index into firstArray of the line being shown.
    /// </summary>
    int mainCount = 0;
    /// <summary>
    /// Scenario lines, from splitting the script on '@'.
    /// </summary>
    string[] firstArray;
    /// <summary>
    /// A line split on '/'. Fields 0–4 hold line data; every field from 5 on is an action that
    /// actionCoroutine starts in order.
    /// </summary>
    string[] secondArray;
    string mainText;
    /// <summary>
    /// The Nekko strings hold the pending command for background, sound, portraits and name;
    /// backSetup, soundSetup, tachieSetup and nameSetup read them.
    /// </summary>
    string backNekko;
    string[] backArray;
    /// <summary>
    /// 1 while a transition or a non-touch effect runs. mainButton, optionSetup and backlogSetup do
    /// nothing until it is back to 0.
    /// </summary>
    int backCount = 0;
    string soundNekko;
    string tachieNekko;
    string nameNekko;
    /// <summary>
    /// Index of the last line, firstArray.Length - 1. When mainCount reaches it, the next press
    /// ends the scenario.
    /// </summary>
    int endCount = 0;

    public AnimationCurve startTransitCurve = AnimationCurve.Linear(0,0,1,1);
    public AnimationCurve titleTransitCurve = AnimationCurve.Linear(0,0,1,1);
    /// <summary>
    /// Duration every tween, fade, wait and transition uses instead of its own while skip is on.
    /// skipSetup copies SkipDuration into it.
    /// </summary>
    float skipDuration = 0.1f;
    /// <summary>
    /// Seconds between revealed characters; a value of 0 or less shows each text at once.
    /// </summary>
    public float textSpeed;

    public AnimationCurve pyonCurve = AnimationCurve.Linear(0,0,1,1);
    public AnimationCurve buruburuCurve = AnimationCurve.Linear(0,0,1,1);
    public AnimationCurve uwaCurve1 = AnimationCurve.Linear(0,0,1,1);
    public AnimationCurve uwaCurve2 = AnimationCurve.Linear(0,0,1,1);
    public AnimationCurve zunCurve = AnimationCurve.Linear(0,0,1,1);
    public AnimationCurve guraCurve1 = AnimationCurve.Linear(0,0,1,1);
    public AnimationCurve guraCurve2 = AnimationCurve.Linear(0,0,1,1);
    public AnimationCurve guraCurve3 = AnimationCurve.Linear(0,0,1,1);

    publicAction act;

    /// <summary>
    /// Folder segment used in background paths, as in Back/&lt;characterNumber&gt;/&lt;name&gt;.
    /// </summary>
    int characterNumber = 0;

    public GameObject MainButton;
    /// <summary>
    /// Input gate for mainButton. It is false until startEvent finishes and becomes false again in
    /// scenarioStop.
    /// </summary>
    public bool buttonEnabled = false;

    /// <summary>
    /// Index of the next '|' segment of the current line to reveal. 0 means the line has no
    /// segments or its last segment has been shown.
    /// </summary>
    int textStopCount = 0;
    /// <summary>
    /// Text and action parts of the current line, split at '|'. Text parts sit at even positions of
    /// the line and actions at odd ones. The action array starts with an empty entry, so index n
    /// pairs an action with the text segment n that follows it.
    /// </summary>
    string[] textStopTextArray;
    string[] textStopActionArray;
    /// <summary>
    /// Set by load() so that the next textSetup redraws the segments already shown instead of
    /// advancing. textSetup clears it after every call.
    /// </summary>
    bool textStopLoadCheck = false;

    /// <summary>
    /// The running textDisplay coroutine, kept so textEnd and scenarioStop can stop it.
    /// </summary>
    Coroutine display = null;
    /// <summary>
    /// Length of text revealed so far. It is nonzero while textDisplay is typing, and mainButton,
    /// optionSetup, backlogSetup and autoSetup read that as busy.
    /// </summary>
    int displayCount = 0;

    /// <summary>
    /// Typing sounds; textSe picks one of the first four for each character.
    /// </summary>
    public AudioClip[] textSeClip;
    /// <summary>
    /// Typing-sound players used in turn; textSe cycles through indices 0, 1 and 2.
    /// </summary>
    public AudioSource[] sePlayerArray;
    int seCount = 0;
    /// <summary>
    /// Whether textHide last hid the text frame; save() writes this into the background field.
    /// </summary>
    bool textHideCondition = false;

    public GameObject Option;
    public GameObject optionButton;
    /// <summary>
    /// Nonzero while the option, backlog or save/load overlay is open. Update ignores the Jump
    /// button during that time.
    /// </summary>
    int optionCount = 0;
    /// <summary>
    /// Records that opening the options paused a playing BGM, so optionRemove resumes the BGM only
    /// in that case.
    /// </summary>
    bool bgmPause = false;

    public GameObject backlog;
    public Text backlogText;
    public Image backlogPanel;

    public GameObject Config;
    public Slider textSpeedSlider;
    public Slider bgmVolumeSlider;
    public Slider seVolumeSlider;
    public Slider cvVolumeSlider;

    /// <summary>
    /// 1 when the slot panel was opened for saving and 2 for loading. saveLoadKakuninTrue saves
    /// only when the value is 1.
    /// </summary>
    int saveLoadCount = 0;
    /// <summary>
    /// Slot picked in saloKakuninSetup; save and load use the key SAVEDATA followed by this number.
    /// </summary>
    int saveLoadNumber = 0;
    public GameObject saveLoad;
    public GameObject saloKakunin;
    public Text saloText1;
    public Text saloText2;
    public Text saloText3;
    public Text saloText4;
    public Text saloText5;
    public Text saloText6;
    public Text saloText7;
    public Text saloText8;
    public Text saloText9;
    public Text saloText10;
    public Text saloText11;
    public Text saloText12;
    /// <summary>
    /// The twelve slot labels, rebuilt in slot order by saloTextSetup.
    /// </summary>
    Text[] saloTextArray;
    /// <summary>
    /// True while load() rebuilds the scene; the fade and zoom transitions then leave added images
    /// alone.
    /// </summary>
    bool stateLoad = false;

    public GameObject select;
    public Button selectButton1;
    public Button selectButton2;
    public Button selectButton3;
    public Button selectButton4;
    public Text selectText1;
    public Text selectText2;
    public Text selectText3;
    public Text selectText4;
    /// <summary>
    /// Each select option split on ':' into label, target scenario name and flag number.
    /// </summary>
    string[] selectArray1;
    string[] selectArray2;
    string[] selectArray3;
    string[] selectArray4;

    /// <summary>
    /// Five counters raised by select choices through flgEdit. Fork lines compare against them, and
    /// save() stores them.
    /// </summary>
    int flg1 = 0;
    int flg2 = 0;
    int flg3 = 0;
    int flg4 = 0;
    int flg5 = 0;

    public GameObject titleKakunin;
    public GameObject transitBlack;
    public Image transitBlackImage;
    public GameObject BacklogButton;

    /// <summary>
    /// While true, every timed effect uses skipDuration and skipSetup keeps pressing mainButton.
    /// </summary>
    bool skip = false;
    /// <summary>
    /// Inspector value used both as the press interval in skip mode and as skipDuration.
    /// </summary>
    public float SkipDuration;
    /// <summary>
    /// While true, autoSetup presses mainButton after the text and the voice have finished.
    /// </summary>
    bool auto = false;

    /// <summary>
    /// Portrait slots in order. Motion actions index this array with their 1-based digit minus one.
    /// </summary>
    public GameObject[] TachieArray;
    /// <summary>
    /// Start time of the current action batch. Every motion coroutine (pyon, uwa, oogura, slide and
    /// the others) measures elapsed time from this shared value, not from its own start.
    /// </summary>
    float startTime;

    public RectTransform imageField;
    public RectTransform imageFieldBack;
    public GameObject Mask;
    /// <summary>
    /// Registries kept as '/'-joined string lists. animationCheckArray holds
    /// animation:object:frames:timeFrame:loop:duration, touchEnabledCheckArray holds
    /// verb:object:values:duration:true, and sequenceCheckArray holds name|stepIndex. A coroutine
    /// stops when its entry disappears, and save() copies the entries into the slot.
    /// </summary>
    string[] animationCheckArray;
    string[] touchEnabledCheckArray;
    string[] sequenceCheckArray;
    /// <summary>
    /// Verb and first argument of the action actionSetup is parsing; actionArray holds all of its
    /// ':' parts.
    /// </summary>
    string actionNekko;
    string actionNekko2;
    string[] actionArray;
    /// <summary>
    /// When true, the next weather action is skipped once and the flag is cleared.
    /// positionTransitLoadCheck does the same for uwa, otto and gyu.
    /// </summary>
    bool wetherStopCheck = false;
    bool positionTransitLoadCheck = false;
    /// <summary>
    /// Parse buffers for returnActionDuration, kept separate from actionSetup's so that computing a
    /// duration does not change the action being run.
    /// </summary>
    string returnActionNekko;
    string[] returnActionArray;
    /// <summary>
    /// The weather instance on screen; only one exists at a time.
    /// </summary>
    GameObject weather;
    public GameObject RainS;
    public GameObject RainM;
    public GameObject RainL;
    public GameObject Snow;
    /// <summary>
    /// Cleared to stop a running slide pan; slide checks it every frame.
    /// </summary>
    bool slideCondition = false;
    public GameObject LetterBox;
    /// <summary>
    /// When true, the next letterbox action is skipped once and the flag is cleared.
    /// </summary>
    bool letterBoxCheck = false;

    //------------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Scenarioの始動
    /// </summary>
    /// <param name="text"></param>
    public void start(string text, Text textSpace)
    {
        MainText = textSpace;
        mainCount = 0;
        textStopCount = 0;
        // Settings are applied before any text or sound starts, so the first line already uses the
        // saved speed and volumes.
        configValueSetup();

        loadNovel(text);

        StartCoroutine(startEvent());
    }

    //------------------------------------------------------------------------------------------------------------------

    IEnumerator startEvent()
    {
        //画像のインスタンス化表示でシナリオ開始前に秒数ロスが起こる場合があるのでその対策
        Image panel = new GameObject().AddComponent<Image>();
        // A full-screen 1280×720 Image is parented here, moved to 0,0, put in front and made
        // transparent. moveTo and fade with duration 0 just set the final values.
        panel.transform.SetParent(transform);
        panel.rectTransform.sizeDelta = new Vector2(1280,720);
        panel.transform.localScale = Vector2.one;
        moveTo(panel.gameObject,resultPositionX:0, resultPositionY:0, duration:0);
        panel.transform.SetAsLastSibling();
        fade(panel.gameObject,startAlpha:1,resultAlpha:0,duration:0);

        // Input stays off during these 1.5 seconds because buttonEnabled is still false.
        yield return new WaitForSeconds(1.5f);

        Destroy(panel);

        // Input opens and the first line is shown only now, with mainCount still at 0.
        buttonEnabled = true;
        mainUpdate();
    }
    //------------------------------------------------------------------------------------------------------------------

    /// <summary>
    /// ゲーム内操作用
    /// </summary>
    void Update()
    {
        // The Jump button acts like the main button, but not while an overlay has set optionCount.
        if(Input.GetButtonDown("Jump") && optionCount == 0)
        {
            mainButton();
        }
    }

    /// <summary>
    /// シナリオの読み込み
    /// </summary>
    /// <param name="text"></param>
    void loadNovel(string text = "a@a")
    {
        // Lines are separated by '@'. The default text yields two lines, so endCount becomes 1
        // whenever this is called without an argument.
        firstArray = text.Split('@');
        // endCount is the last valid index; for example, 3 lines give 2.
        endCount = firstArray.Length - 1;
    }

    /// <summary>
    /// メインの動作ボタン
    /// </summary>
    public void mainButton()
    {
        // One press does exactly one thing, checked in this order: nothing while a transition
        // holds backCount at 1; finish the text still being typed; reveal the next '|' segment;
        // end the scenario on the last line; or move to the next line.
        Debug.Log("ee");
        if(buttonEnabled == false)
        {
            return;
        }
        Debug.Log("aa");

        if(backCount != 1)
        {
            // A nonzero displayCount means textDisplay is still typing, so the press completes the
            // text instead of advancing.
            if(displayCount == 0)
            {
                // Pending segments of the line are revealed before the line index moves.
                if(textStopCount == 0)
                {
                    // On the last line the press ends the scenario instead of reading past the
                    // array.
                    if(mainCount == endCount)
                    {
                        scenarioStop(true);
                    }
                    else
                    {
                        mainCount++;
                        mainUpdate();
                    }
                }
                else
                {
                    textStopSetup();
                }
            }
            else
            {
                textEnd();
            }
        }
    }

    /// <summary>
    /// Takes the whole line as text and clears the display. textSetup then decides whether the line
    /// is shown in one go or in '|' segments.
    /// </summary>
    void mainUpdate()
    {
        mainText = firstArray[mainCount];
        MainText.text = string.Empty;

        textSetup();
    }

    /// <summary>
    /// シナリオ終了
    /// </summary>
    public void scenarioStop(bool re = true)
    {
        // Input is turned off first so no press can start another line during shutdown. The skip
        // and auto loops end on their next check.
        buttonEnabled = false;
        skipStop();
        autoStop();
        // display is only null before any text has been shown.
        if(display != null)
        {
            StopCoroutine(display);
        }
        MainText.text = string.Empty;

        // Control passes to the planetScript on the object tagged planet, which receives the re
        // flag unchanged.
        GameObject.FindWithTag("planet").GetComponent<planetScript>().voiceBackButton(re);
        Debug.Log("s");
    }

    void unreadSetup()
    {
        int recordCheck = readData.IndexOf("<" + novelName + ":" + mainCount + ">");
        unread = (recordCheck == -1) ? true : false ;

        if(unread == true)
        {
            readData += "<" + novelName + ":" + mainCount + ">";
        }
    }

    /// <summary>
    /// テキスト設定
    /// </summary>
    void textSetup()
    {
        // A line without '|' is typed whole. Otherwise the line alternates text and actions:
        // A|pyon:1|B gives text parts [A, B] and action parts [empty, pyon:1], and textStopSetup
        // reveals the first segment.
        int check = mainText.IndexOf("|");
        if(check == -1)
        {
            setupText = mainText;
            // display keeps the coroutine so a press can stop it and show the full text.
            display = StartCoroutine(textDisplay());
        }
        else
        {
            string[] textSplit = mainText.Split('|');
            string textArrayData = string.Empty;
            string actionArrayData = "|";
            setupText = string.Empty;

            for (int i = 0; i < textSplit.Length; i++)
            {
                // Even parts are text and odd parts are actions, because a line always starts with
                // text.
                if(i%2 == 0)
                {
                    textArrayData = textArrayData + textSplit[i] + "|";
                }
                else
                {
                    actionArrayData = actionArrayData + textSplit[i] + "|";
                }
            }
            // The trailing '|' is cut before splitting so the arrays have no empty last entry; the
            // action list keeps the empty first entry created by its leading '|'.
            textStopTextArray = textArrayData.Substring(0, textArrayData.Length - 1).Split('|');
            textStopActionArray = actionArrayData.Substring(0, actionArrayData.Length - 1).Split('|');
            // During a load, the flag makes textStopSetup redraw the segments already shown
            // without rerunning their actions.
            textStopSetup(textStopLoadCheck);
        }
        // The load flag applies to a single textSetup call only.
        textStopLoadCheck = false;
    }

    /// <summary>
    /// テキスト終了
    /// </summary>
    void textEnd()
    {
        // Stops the typing coroutine and shows the whole current setupText at once. Resetting
        // displayCount tells mainButton the text is done, so the next press advances.
        StopCoroutine(display);
        MainText.text = setupText;
        displayCount = 0;
    }

    /// <summary>
    /// テキストストップ時の設定
    /// </summary>
    void textStopSetup(bool load = false)
    {
        // Rebuilds setupText as every segment up to textStopCount but types only the new one. With
        // segments [A, BC, D] and textStopCount 1, setupText becomes ABC and typing starts from
        // the first 2 characters, so A and the first letter of the new segment appear at once.
        setupText = string.Empty;
        var startNumber = 1;

        if(load)
        {
            //textStopCountをひとつ戻してstringActionを実行しない
            if(textStopCount == 0)
            {
                // A saved 0 means every segment had been shown, so the count wraps to the last
                // segment: with 3 segments it becomes 3, then 2 below.
                textStopCount = textStopTextArray.Length;
            }
            // A saved count of 2 for segments [A, BC, D] becomes 1, so A and BC are redrawn and
            // the count ends at 2 again.
            textStopCount--;

        }
        else
        {
            // Each segment's action, taken at the same index, starts before that segment's text is
            // typed. Segment 0 pairs with the empty first entry, so it starts no action.
            action(actionName: textStopActionArray[textStopCount]);
        }

        for (int i = 0; i < textStopCount; i++)
        {
            setupText += textStopTextArray[i];
        }

        // startNumber is 1 plus the length already on screen, so the coroutine begins by showing
        // the old text plus the first new character.
        startNumber += setupText.Length;
        setupText += textStopTextArray[textStopCount];
        display = StartCoroutine(textDisplay(startNumber));

        // After the last segment the count wraps to 0, which lets the next press advance to the
        // next line.
        textStopCount++;
        if(textStopCount >= textStopTextArray.Length)
        {
            textStopCount = 0;
        }
    }

    /// <summary>
    /// テキスト表示
    /// </summary>
    IEnumerator textDisplay(int startNumber = 0)
    {
        // Types setupText one character every textSpeed seconds, starting from the first
        // startNumber characters and playing a typing sound at each step. displayCount tracks the
        // shown length and returns to 0 once everything is shown.
        displayCount = startNumber;

        // With textSpeed 0 or skip on, the text appears whole in the same frame.
        if(textSpeed > 0 && skip == false)
        {
            MainText.text = setupText.Substring(0,startNumber);

            // The bound is <=, so the final pass shows the full length. For example, 3 characters
            // typed from 0 make passes at 0, 1, 2 and 3, each followed by a wait.
            while(displayCount <= setupText.Length)
            {
                MainText.text = setupText.Substring(0,displayCount);
                displayCount++;
                textSe();
                yield return new WaitForSeconds(textSpeed);
            }

            // Resetting displayCount to 0 marks the text as finished for mainButton and autoSetup.
            MainText.text = setupText.Substring(0,setupText.Length);
            displayCount = 0;
        }
        else
        {
            MainText.text = setupText.Substring(0,setupText.Length);
            displayCount = 0;
        }
    }

    /// <summary>
    /// Picks a clip from a roll of 0–9: 0–5 give the first clip, 7 the second, 8 the third, and 6
    /// or 9 the fourth. The first clip therefore plays six times in ten.
    /// </summary>
    void textSe()
    {
        int ran = Random.Range(0, 10);

        AudioClip clip = ran < 6 ? textSeClip[0] : ran == 7 ? textSeClip[1] : ran == 8 ? textSeClip[2] : textSeClip[3];

        // Three players are used in turn (0, 1, 2, then 0 again), so a new character's sound does
        // not cut off the previous one on the same player.
        sePlayerArray[seCount].clip = clip;
        sePlayerArray[seCount].Play();
        seCount++;
        if(seCount > 2)
        {
            seCount = 0;
        }
    }

    //------------------------------------------------------------------------------------------------------------------

    void backSetup()
    {
        // backNekko has the form type:arguments. cg:folder^file[^scale and
        // position]:transition^seconds[:true|false] shows a CG; back:name:seconds changes the
        // picture with the only transition; name:transition^seconds[:true|false] loads a
        // background. A first field of 0 only hides or shows the text frame, and a value without
        // ':' does nothing.
        int check = backNekko.IndexOf(":");
        if(check != -1)
        {
            backArray = backNekko.Split(':');

            if(backArray[0] != "0")//生存コードの時は0と同じ(最小文字でチェックしてると0が重複する)
            {
                //title back:cg:01110^10:fade:true
                //3以降はfade,blackback,zoomback

                backCount = 1;

                // Example: cg:07^02^1.5^1.5^0^0:fade^2:true stores BACK as cg:07^02^1.5^1.5^0^0,
                // loads CG/07/02 at scale 1.5, 1.5 and position 0, 0, fades over 2 seconds, and
                // hides the text frame at the end.
                if(backArray[0] == "cg")
                {
                    BACK = backArray[0] + ":" + backArray[1];

                    var splitBackArray = backArray[1].Split('^');
                    string backName = "CG/" + splitBackArray[0] + "/" + splitBackArray[1];
                    for (int i = 2; i < splitBackArray.Length; i++)
                    {
                        backName += "^" + splitBackArray[i];
                    }

                    // TextHide is 1 for true, -1 for false, and 0 when the field is absent or
                    // holds anything else. The transition hides, shows or restores the text frame
                    // accordingly.
                    var TextHide = backArray.Length >= 4 ? backArray[3] == "true" ? 1 : backArray[3] == "false" ? -1 : 0 : 0;

                    backConection(backArray[2],backName,TextHide);

                    //cg鑑賞機能
                    string cgSave = PlayerPrefs.GetString("CGSAVE",string.Empty);
                    // The viewed CG is appended to CGSAVE as CG<folder:file> every time, without
                    // checking whether it is already listed.
                    cgSave += "CG<" + splitBackArray[0] + ":" + splitBackArray[1] + ">";
                    PlayerPrefs.SetString("CGSAVE",cgSave);

                }
                else if(backArray[0] == "back" || backArray[0] == "Back")
                {
                    // Only the name goes into BACK, and the third field is used purely as the
                    // duration of an only transition. For example, back:03:1.5 fades Back/0/03 in
                    // over 1.5 seconds while characterNumber is 0.
                    BACK = backArray[1];

                    var backName = "Back/" + characterNumber + "/" + backArray[1];
                    backConection("only^" + backArray[2],backName);

                }
                else
                {
                    // Saved slots come back through this branch. A saved field such as
                    // 03^1^1^0^0:black^5:false carries scale and position inside the name, which
                    // backSpriteChange reads later.
                    BACK = backArray[0];

                    string backName;
                    // Names containing in_out load from a shared folder instead of the
                    // characterNumber folder.
                    if(backArray[0].IndexOf("in_out") == -1)
                    {
                        backName = "Back/" + characterNumber + "/" + backArray[0];
                    }
                    else
                    {
                        backName = "Back/" + "in_out/" + backArray[0];
                    }

                    var TextHide = backArray.Length >= 3 ? backArray[2] == "true" ? 1 : backArray[2] == "false" ? -1 : 0 : 0;
                    backConection(backArray[1],backName,TextHide);//fade:0.5:true:"Back/" + characterNumber + "/" + backArray[0]
                }
            }
            else
            {
                //0で消しかつ、textHideConditionの変更する
                backNekko = "0";

                // A first field of 0 sets backNekko back to 0 without changing the picture. Only a
                // second field of true or false changes the text frame, over half a second.
                if(backArray[1] == "true")
                {
                    textHide(true,0.5f);
                }
                else if(backArray[1] == "false")
                {
                    textHide(false,0.5f);
                }
            }
        }
    }

    /// <summary>
    /// backType has the form transition^seconds. The seconds are parsed even for unknown
    /// transitions, which still fade over a fixed 2 seconds, and skip replaces the seconds with
    /// skipDuration. Input is blocked for the parsed duration by backTouchNotEnabled, separately
    /// from how long the chosen coroutine runs.
    /// </summary>
    void backConection(string backType, string backName, int TextHide = 0)
    {
        string[] typeArray = backType.Split('^');
        float duration = !skip ? float.Parse(typeArray[1]) : skipDuration;


        switch (typeArray[0])
        {
            case "fade":
            StartCoroutine(fadeBackCoroutine(backName,duration,TextHide));
            break;

            case "black":
            StartCoroutine(blackBackCoroutine(backName,duration,TextHide));
            break;

            case "white":
            // white reuses the black transition with an overlay Image that has no sprite.
            StartCoroutine(blackBackCoroutine(backName,duration,TextHide,true));
            break;

            case "zoom":
            StartCoroutine(zoomBackCoroutine(backName,duration,TextHide));
            break;

            case "only":
            StartCoroutine(onlyBackCoroutine(backName,duration));
            break;

            default:
            StartCoroutine(fadeBackCoroutine(backName,2f,TextHide));
            break;
        }

        StartCoroutine(backTouchNotEnabled(duration));
    }

    /// <summary>
    /// Holds backCount at 1 for duration seconds. It is set again every frame, so if another effect
    /// ends inside that window and clears backCount, input is blocked again on the next frame until
    /// the window closes.
    /// </summary>
    IEnumerator backTouchNotEnabled(float duration)
    {
        float notEnabledStartTime = Time.time;

        while(Time.time - notEnabledStartTime <= duration)
        {
            backCount = 1;
            yield return 0;
        }

        backCount = 0;
    }

    /// <summary>
    /// フェードで背景変更
    /// </summary>
    /// <returns></returns>
    IEnumerator fadeBackCoroutine(string backName, float duration, int TextHide)
    {
        // Timeline as fractions of duration. For the first 30% the text frame, name frame and
        // added images fade out. For the next 40% the new picture fades in on InstantBack. Then
        // Back takes the picture, InstantBack is cleared, and a final 30% restores the frames. A
        // duration of 2 gives 0.6, 0.8 and 0.6 seconds.
        backSpriteChange(InstantBack,backName);

        var duration03 = duration * 0.3f;
        var duration04 = duration * 0.4f;

        // The text frame's alpha before the transition is kept so that a TextHide of 0 can bring
        // it back to the same value.
        var initTextFrameAlpha = TextFrame.GetComponent<CanvasGroup>().alpha;

        fade(TextFrame,startAlpha:initTextFrameAlpha,resultAlpha:0,duration:duration03);

        fade(NameFrame,startAlpha:NameFrame.GetComponent<CanvasGroup>().alpha,resultAlpha:0,duration:duration03);

        // Added images fade out during the first 30%. Their return fade starts after side + center
        // = 70% and lasts the final 30%, so they come back together with the frames.
        if(!stateLoad)
        {
            GameObject[] addImageForemost = GameObject.FindGameObjectsWithTag("AddImageForemost");
            GameObject[] addImageFront = GameObject.FindGameObjectsWithTag("AddImageFront");
            GameObject[] addImageBack = GameObject.FindGameObjectsWithTag("AddImageBack");
            GameObject[] addMaskArray = GameObject.FindGameObjectsWithTag("AddMask");

            foreach(GameObject obj in addImageForemost)
            {
                StartCoroutine(addImageBackCoroutine(obj,sideDuration:duration03,centerDuration:duration04));
            }
            foreach(GameObject obj in addImageFront)
            {
                StartCoroutine(addImageBackCoroutine(obj,sideDuration:duration03,centerDuration:duration04));
            }
            foreach(GameObject obj in addImageBack)
            {
                StartCoroutine(addImageBackCoroutine(obj,sideDuration:duration03,centerDuration:duration04));
            }
            foreach(GameObject obj in addMaskArray)
            {
                StartCoroutine(addImageBackCoroutine(obj,sideDuration:duration03,centerDuration:duration04));
            }
        }

        yield return new WaitForSeconds(duration03);

        fade(InstantBack,startAlpha:0,resultAlpha:1,duration:duration04);

        yield return new WaitForSeconds(duration04);

        // Back receives the new sprite only after InstantBack has reached full alpha with the same
        // picture.
        backSpriteChange(Back,backName);

        // InstantBack drops to alpha 0 at once, since Back now holds the same picture.
        fade(InstantBack,startAlpha:0,resultAlpha:0,duration:0);

        if(TextHide == 1)
        {
            textHide(true,0);
        }
        else if(TextHide == -1)
        {
            textHide(false,duration03);
        }
        else
        {
            //initのままにする
            fade(TextFrame,0,initTextFrameAlpha,duration03);//一瞬透過状態から水平移動で起こる場合あり
        }

        // Whether to show the name is decided from nameNekko before nameSetup runs. While a
        // background is set, nameSetup does not raise the frame's alpha, so this fade does it.
        bool nameCheck = (nameNekko == "0") ? false : true ;
        nameSetup();
        if(nameCheck)
        {
            fade(NameFrame,startAlpha:0,resultAlpha:1,duration:duration03);
        }

        yield return new WaitForSeconds(duration03);

        // The line's text, sound and actions start only once the whole transition is done, through
        // backEnd.
        backEnd();
    }

    /// <summary>
    /// 黒くしてから背景変更
    /// </summary>
    /// <returns></returns>
    IEnumerator blackBackCoroutine(string backName, float duration, int TextHide, bool white = false)
    {
        // Covers the screen with a 1920×1080 overlay, using the UI/0 sprite or, for white, a plain
        // Image. The overlay fades in for 35%, the picture is swapped, it holds for 30%, then
        // fades out for 35%. The duration 5 that save() writes gives 1.75, 1.5 and 1.75 seconds.
        var duration035 = duration * 0.35f;
        var duration03 = duration * 0.3f;

        RectTransform rect = new GameObject().AddComponent<RectTransform>();
        // The overlay starts invisible and is parented to the canvas as its last child, so it
        // draws over the canvas's other children.
        rect.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
        rect.SetParent(canvasRect);
        rect.localScale = Vector2.one;
        rect.sizeDelta = new Vector2(1920,1080);
        rect.localPosition = Vector2.zero;

        if(white == true)
        {
            rect.gameObject.AddComponent<Image>();
        }
        else
        {
            rect.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("UI/0");
        }

        rect.SetAsLastSibling();

        // The overlay fades are touch-enabled, so they neither set nor clear backCount;
        // backTouchNotEnabled holds input for the whole duration instead.
        fade(rect.gameObject,startAlpha:0,resultAlpha:1,duration:duration035,touchEnabled:true);

        yield return new WaitForSeconds(duration035);

        // The picture, the text frame state and the name change after the overlay has faded in.
        backSpriteChange(Back,backName);

        if(TextHide == 1)
        {
            textHide(true,0);
        }
        else if(TextHide == -1)
        {
            // Unlike in the fade transition, showing the text frame here is instant because it
            // happens while the overlay is up.
            textHide(false,0);
        }

        bool nameCheck = (nameNekko == "0") ? false : true ;
        nameSetup();
        if(nameCheck)
        {
            fade(NameFrame,startAlpha:0,resultAlpha:1,duration:0,touchEnabled:true);
        }

        yield return new WaitForSeconds(duration03);

        fade(rect.gameObject,startAlpha:1,resultAlpha:0,duration:duration035,touchEnabled:true);

        yield return new WaitForSeconds(duration035);
        // One extra frame passes after the fade-out before the overlay is destroyed.
        yield return 0;

        Destroy(rect.gameObject);

        backEnd();
    }

    /// <summary>
    /// ズームしてから背景変更
    /// </summary>
    /// <returns></returns>
    IEnumerator zoomBackCoroutine(string backName, float duration, int TextHide)
    {
        // Fractions of duration: 10% portraits and frames fade out; 30% Back zooms to 70×; 20% the
        // new picture fades in on InstantBack at 70×; 30% InstantBack shrinks back to Back's
        // scale; a final 10% brings portraits and frames back. A duration of 2 gives 0.2, 0.6,
        // 0.4, 0.6 and 0.2 seconds.
        var duration01 = duration * 0.1f;
        var duration03 = duration * 0.3f;

        var initTachie1Alpha = Tachie1.GetComponent<CanvasGroup>().alpha;
        var initTachie2Alpha = Tachie2.GetComponent<CanvasGroup>().alpha;
        var initTachie3Alpha = Tachie3.GetComponent<CanvasGroup>().alpha;

        var initTextFrameAlpha = TextFrame.GetComponent<CanvasGroup>().alpha;

        fade(Tachie1,startAlpha:initTachie1Alpha,resultAlpha:0,duration:duration01);
        fade(Tachie2,startAlpha:initTachie2Alpha,resultAlpha:0,duration:duration01);
        fade(Tachie3,startAlpha:initTachie3Alpha,resultAlpha:0,duration:duration01);

        fade(TextFrame,startAlpha:initTextFrameAlpha,resultAlpha:0,duration:duration01);

        fade(NameFrame,startAlpha:NameFrame.GetComponent<CanvasGroup>().alpha,resultAlpha:0,duration:duration01);

        // Added images fade out over the first 10% and stay hidden for another 0.3×2 + 0.1×2 =
        // 80%, so they fade back in over the last 10% together with the portraits.
        if(!stateLoad)
        {
            GameObject[] addImageForemost = GameObject.FindGameObjectsWithTag("AddImageForemost");
            GameObject[] addImageFront = GameObject.FindGameObjectsWithTag("AddImageFront");
            GameObject[] addImageBack = GameObject.FindGameObjectsWithTag("AddImageBack");
            GameObject[] addMaskArray = GameObject.FindGameObjectsWithTag("AddMask");

            foreach(GameObject obj in addImageForemost)
            {
                StartCoroutine(addImageBackCoroutine(obj,sideDuration:duration01,centerDuration:duration03 * 2 + duration01 * 2));
            }
            foreach(GameObject obj in addImageFront)
            {
                StartCoroutine(addImageBackCoroutine(obj,sideDuration:duration01,centerDuration:duration03 * 2 + duration01 * 2));
            }
            foreach(GameObject obj in addImageBack)
            {
                StartCoroutine(addImageBackCoroutine(obj,sideDuration:duration01,centerDuration:duration03 * 2 + duration01 * 2));
            }
            foreach(GameObject obj in addMaskArray)
            {
                StartCoroutine(addImageBackCoroutine(obj,sideDuration:duration01,centerDuration:duration03 * 2 + duration01 * 2));
            }
        }

        yield return new WaitForSeconds(duration01);
        //z軸最大にするとツクモウォールに近づいてズームアウト時滲みが起こる
        scaleTo(Back,resultScaleX:70f,resultScaleY:70f,duration:duration03,touchEnabled:false);

        yield return new WaitForSeconds(duration03);

        backSpriteChange(InstantBack,backName);
        scaleTo(InstantBack,resultScaleX:70f,resultScaleY:70f,duration:0f,touchEnabled:false);

        fade(InstantBack,startAlpha:0,resultAlpha:1,duration:duration01 * 2);

        yield return new WaitForSeconds(duration01 * 2);

        // backSpriteChange sets Back's scale to 1, or to the values carried in the name, so
        // InstantBack shrinks from 70× toward that target.
        backSpriteChange(Back,backName);

        scaleTo(InstantBack,resultScaleX:Back.transform.localScale.x,resultScaleY:Back.transform.localScale.y,duration:duration03,touchEnabled:false);

        yield return new WaitForSeconds(duration03);

        // Portraits return to the alphas last recorded by setTachieAlpha, not to the values they
        // had before fading out.
        fade(Tachie1,0,Tachie1Alpha,duration:duration01);
        fade(Tachie2,0,Tachie2Alpha,duration:duration01);
        fade(Tachie3,0,Tachie3Alpha,duration:duration01);

        if(TextHide == 1)
        {
            textHide(true,0);
        }
        else if(TextHide == -1)
        {
            textHide(false,duration01);
        }
        else
        {
            //initのままにする
            fade(TextFrame,0,initTextFrameAlpha,duration01);
        }

        bool nameCheck = (nameNekko == "0") ? false : true ;
        nameSetup();
        if(nameCheck)
        {
            fade(NameFrame,startAlpha:0,resultAlpha:1,duration:duration01);
        }

        yield return new WaitForSeconds(duration01);

        // InstantBack is hidden at once at the end, leaving Back with the new picture at its final
        // scale.
        fade(InstantBack,startAlpha:1,resultAlpha:0,duration:0f);

        backEnd();
    }

    /// <summary>
    /// そのまま背景変更
    /// </summary>
    /// <returns></returns>
    IEnumerator onlyBackCoroutine(string backName, float duration)
    {
        // Fades the new picture in on InstantBack and then copies it to Back. It does not call
        // backEnd, so the current line's text, sound and actions are not started again.
        backSpriteChange(InstantBack,backName);

        fade(InstantBack,startAlpha:0,resultAlpha:1,duration:duration);
        yield return new WaitForSeconds(duration);

        // One more frame passes before the swap.
        yield return 0;

        backSpriteChange(Back,backName);

        fade(InstantBack,startAlpha:1,resultAlpha:0,duration:0);
    }

    /// <summary>
    /// 背景変更終了
    /// </summary>
    void backEnd()
    {
        // Starts the current line's text, then its sound, then the actions in secondArray. The
        // fade, black and zoom transitions call this when they finish.
        textSetup();
        soundSetup();

        action();
    }

    /// <summary>
    /// 背景変更（位置とか大きさを調整する）
    /// </summary>
    void backSpriteChange(GameObject backObj, string backName)
    {
        // Loads the picture for Back or InstantBack. A plain path resets position to 0,0 and scale
        // to 1; path^scaleX^scaleY^x^y sets both, so Back/0/03^1.5^1.5^-450^0 shows the picture
        // 1.5 times larger and moved 450 to the left.
        int check = backName.IndexOf("^");
        // The Image is chosen by the GameObject passed in: Back maps to back, and any other object
        // maps to instantBack.
        Image back = (backObj == Back) ? this.back : instantBack;

        //設定されてない（例：通常のBack）
        if(check == -1)
        {
            back.sprite = spriteLoad(backName);
            backObj.transform.localPosition = Vector2.zero;
            backObj.transform.localScale = Vector2.one;
        }
        else
        {
            var split = backName.Split('^');
            back.sprite = spriteLoad(split[0]);
            backObj.transform.localScale = new Vector2(float.Parse(split[1]),float.Parse(split[2]));
            backObj.transform.localPosition = new Vector2(float.Parse(split[3]),float.Parse(split[4]));
        }
    }

    /// <summary>
    /// Builds a Sprite from the whole Texture2D resource, with the pivot at the lower-left corner.
    /// </summary>
    Sprite spriteLoad(string name)
    {
        var t = Resources.Load<Texture2D>(name);
        return Sprite.Create(t,new Rect(0f,0f,t.width,t.height), Vector2.zero);
    }

    /// <summary>
    /// 画面外へフェードして再登場させる処理
    /// </summary>
    IEnumerator addImageBackCoroutine(GameObject obj, float sideDuration, float centerDuration)
    {
        // Fades obj from its current alpha to 0 over sideDuration, waits centerDuration +
        // sideDuration from the start plus one frame, then fades back to the alpha it had.
        var initAlpha = obj.GetComponent<CanvasGroup>().alpha;
        fade(obj,initAlpha,0,sideDuration);

        yield return new WaitForSeconds(centerDuration + sideDuration);
        yield return 0;

        fade(obj,0,initAlpha,sideDuration);
    }

    /// <summary>
    /// テキストフレームを消した時と出した時に前面にある立ち絵や追加画像が見えないように調整している
    /// （先行でフェード開始する場合があるので同時には設定しない（同時だと先に消えたり出たりする時がある））
    /// （以前は一部だけ処理を変更して一番後ろにしていたがそのままだと数秒消えたままになるためレイヤー全体を最前面と最後面にしている）
    /// </summary>
    /// <param name="condition"></param>
    void textHide(bool condition, float duration)
    {
        // Hiding fades the text frame and the front group out over duration and then moves the
        // group to the first sibling; showing fades them in and moves the group last.
        // textHideCondition follows the request so save() can store it.
        if(condition == true)
        {
            fade(TextFrame,startAlpha:TextFrame.GetComponent<CanvasGroup>().alpha,resultAlpha:0,duration:duration);
            // The front group always starts from alpha 1 when hiding and from 0 when showing,
            // whatever its current alpha is.
            fade(frontGroup,startAlpha:1,resultAlpha:0,duration:duration);
            StartCoroutine(setSiblingDeray(frontGroup, last:false,duration:duration));
            textHideCondition = true;
        }

        else if(condition == false)
        {
            fade(TextFrame,startAlpha:0,resultAlpha:1,duration:duration);
            fade(frontGroup,startAlpha:0,resultAlpha:1,duration:duration);
            StartCoroutine(setSiblingDeray(frontGroup, last:true,duration:duration));
            textHideCondition = false;
        }
    }

    /// <summary>
    /// Waits duration, then makes obj the last sibling (drawn over its siblings) or the first
    /// (drawn under them).
    /// </summary>
    IEnumerator setSiblingDeray(GameObject obj,bool last,float duration)
    {
        yield return new WaitForSeconds(duration);
        if(last)
        {
            obj.transform.SetAsLastSibling();
        }
        else
        {
            obj.transform.SetAsFirstSibling();
        }
    }

    //------------------------------------------------------------------------------------------------------------------
    void tachieSetup()
    {
        //tachie:C:Q:00:01104^center^03^90^-465:01104^center^10^0^-411.14

        if(tachieNekko == "00")
        {
            // tachieNekko is 00 to clear all slots, 0 to leave them, a single name for one
            // portrait, or two or three entries joined by ':'. If the portrait count is unchanged
            // or a background is set (backNekko not 0, as during transitions and loads), sprites
            // change at once; otherwise each slot fades out over 0.1 s and fades in with its new
            // sprite.
            if(backNekko != "0")
            {
                Tachie1.transform.SetAsFirstSibling();
                Tachie2.transform.SetAsFirstSibling();
                Tachie3.transform.SetAsFirstSibling();
            }
            else
            {
                StartCoroutine(tachieFadeOut(Tachie1));
                StartCoroutine(tachieFadeOut(Tachie2));
                StartCoroutine(tachieFadeOut(Tachie3));
            }

            // TACHIELENGTH 0 marks an empty layout, so the next single portrait counts as a change
            // and fades in.
            TACHIELENGTH = "0";

        }
        else if(tachieNekko != "0")
        {
            // A single name has no ':'; a ':' means two or three slots.
            int check = tachieNekko.IndexOf(":");
            if(check == -1)
            {
                // Slots 2 and 3 go to index 0, under their siblings, because a one-portrait layout
                // uses only slot 1.
                if(TACHIELENGTH == "1" || backNekko != "0")
                {
                    TACHIELENGTH = "1";

                    Tachie2.transform.SetSiblingIndex(0);
                    Tachie3.transform.SetSiblingIndex(0);
                    spriteChange(tachie1,tachieNekko,Tachie1);
                }
                else if(backNekko == "0")
                {
                    // Changing from another layout fades every slot out; slot 1 then fades back in
                    // with the new portrait while slots 2 and 3 stay empty.
                    TACHIELENGTH = "1";
                    StartCoroutine(tachieFadeOut(Tachie1,nextFadeIn:true,tachie1,tachieNekko));
                    StartCoroutine(tachieFadeOut(Tachie2));
                    StartCoroutine(tachieFadeOut(Tachie3));
                }

            }
            else
            {
                //tachie:2:2_AB^0^0:
                string[] tachieArray = tachieNekko.Split(':');
                // Only two or three entries are handled; any other count changes nothing.
                switch (tachieArray.Length)
                {
                    case 2:
                    //two

                    if(TACHIELENGTH == "2" || backNekko != "0")
                    {
                        TACHIELENGTH = "2";
                        Tachie3.transform.SetSiblingIndex(0);
                        spriteChange(tachie1,tachieArray[0],Tachie1);
                        spriteChange(tachie2,tachieArray[1],Tachie2);
                    }
                    else if(backNekko == "0")
                    {
                        TACHIELENGTH = "2"; //二人だった場合はtrue -> tachieFadeと対応している

                        StartCoroutine(tachieFadeOut(Tachie1,nextFadeIn:true,tachie1,tachieArray[0]));
                        StartCoroutine(tachieFadeOut(Tachie2,nextFadeIn:true,tachie2,tachieArray[1]));
                        StartCoroutine(tachieFadeOut(Tachie3));
                    }

                    break;

                    case 3:
                    //three
                    if(TACHIELENGTH == "3" || backNekko != "0")
                    {
                        TACHIELENGTH = "3";

                        spriteChange(tachie1,tachieArray[0],Tachie1);
                        spriteChange(tachie2,tachieArray[1],Tachie2);
                        spriteChange(tachie3,tachieArray[2],Tachie3);
                    }
                    else if(backNekko == "0")
                    {
                        TACHIELENGTH = "3";

                        StartCoroutine(tachieFadeOut(Tachie1,nextFadeIn:true,tachie1,tachieArray[0]));
                        StartCoroutine(tachieFadeOut(Tachie2,nextFadeIn:true,tachie2,tachieArray[1]));
                        StartCoroutine(tachieFadeOut(Tachie3,nextFadeIn:true,tachie3,tachieArray[2]));
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// 立ち絵の変化
    /// </summary>
    void spriteChange(Image tachie, string name, GameObject parent)
    {
        //00のとき消去
        string getName = string.Empty;
        // name is 00 to remove the portrait, 0 to keep it, a plain resource name under Tachie/, or
        // name^x^y[^scaleX^scaleY[^alpha[^rotation]]]. Only the part before the first ^ is
        // compared with 00 and 0.
        int checkBar = name.IndexOf("^");

        if(checkBar != -1)
        {
            getName = name.Split('^')[0];
        }
        else
        {
            getName = name;
        }

        // Removal fades the slot out when no background is set and otherwise moves it to the first
        // sibling at once. Either way the slot is then recorded as empty.
        if(getName == "00")
        {
            if(backNekko == "0")
            {
                StartCoroutine(tachieFadeOut(parent));
            }
            else//fadeout系
            {
                parent.transform.SetAsFirstSibling();
            }
            setTachieStorage(parent,"00");
            return;
        }

        //0のとき何もしない
        if(getName == "0")
        {
            return;
        }

        //設定されてない（例：通常のtachie1）
        if(checkBar == -1)
        {
            // A plain name takes its layout position from tachiePosition, which also resets scale
            // and rotation.
            tachie.sprite = Resources.Load<Sprite>("Tachie/"+ name);
            //Setting
            tachiePosition(parent);
            // A slot that was empty fades in when no background is set. A slot that is already
            // showing changes in place, with alpha recorded as 1 and the slot moved to sibling
            // index 11.
            if(backNekko == "0" && getTachieStorage(parent) == "00")
            {
                StartCoroutine(tachieFadeIn(parent));
            }
            else
            {
                // setTachieAlpha only records the value for later fades; it does not change the
                // CanvasGroup.
                setTachieAlpha(parent,1f);
                parent.transform.SetSiblingIndex(11);//高さが違うなら変更する
            }
            setTachieStorage(parent,name);
        }
        else//設定されている
        {
            // Example: A^-300^0^1.2^1.2^0.5^10 puts the portrait at (-300, 0), scales it by 1.2,
            // fades it to alpha 0.5 and rotates it 10 degrees. Fewer fields leave the current
            // scale and rotation in place, because tachiePosition is not called in this branch.
            string[] imageNameSplit = name.Split('^');
            tachie.sprite = Resources.Load<Sprite>("Tachie/" + imageNameSplit[0]);
            //Setting

            parent.transform.localPosition = new Vector2(float.Parse(imageNameSplit[1]),float.Parse(imageNameSplit[2]));

            if(imageNameSplit.Length >= 5)
            {
                parent.transform.localScale = new Vector2(float.Parse(imageNameSplit[3]),float.Parse(imageNameSplit[4]));
            }

            // Alpha defaults to 1 when the sixth field is absent.
            float resultAlpha = (imageNameSplit.Length < 6) ? 1f : float.Parse(imageNameSplit[5]);

            if(imageNameSplit.Length >= 7)
            {
                parent.transform.rotation = Quaternion.Euler(0,0,float.Parse(imageNameSplit[6]));
            }

            if(backNekko == "0" && getTachieStorage(parent) == "00")
            {
                StartCoroutine(tachieFadeIn(parent,resultAlpha));
            }
            else
            {
                setTachieAlpha(parent,resultAlpha);
                parent.transform.SetSiblingIndex(11);
            }
            // Only the resource name is recorded, without the extra fields; save() reads position,
            // scale, alpha and rotation from the transform instead.
            setTachieStorage(parent,imageNameSplit[0]);
        }
    }

    /// <summary>
    /// 各フィールドごとに位置を調整
    /// </summary>
    void tachiePosition(GameObject Tachie)
    {
        //tachie:2:1_A^1_A:
        Tachie.transform.localScale = new Vector2(1f,1f);
        // Resets scale and rotation and places a slot according to TACHIELENGTH, which the caller
        // must set first. One portrait puts slot 1 at x 0; two put slots 1 and 2 at -320 and 320;
        // three put slots 1 and 3 at -480 and 480 with slot 2 at 0. A slot the layout does not use
        // goes to 0.
        Tachie.transform.rotation = Quaternion.Euler(0,0,0);

        if(Tachie == Tachie1)
        {
            Tachie.transform.localPosition =
                    TACHIELENGTH == "1" ? new Vector2(0f,0f) :
                    TACHIELENGTH == "2" ? new Vector2(-320f,0f) :
                    TACHIELENGTH == "3" ? new Vector2(-480f,0f) :
                    Vector2.zero;
        }
        else if(Tachie == Tachie2)
        {
            Tachie.transform.localPosition = TACHIELENGTH == "2" ? new Vector2(320f,0f) : Vector2.zero;
        }
        else if(Tachie == Tachie3)
        {
             Tachie.transform.localPosition = TACHIELENGTH == "3" ? new Vector2(480f,0f) : Vector2.zero;
        }
    }

    /// <summary>
    /// Records the alpha a slot should return to; in this class only zoomBackCoroutine reads these
    /// values.
    /// </summary>
    void setTachieAlpha(GameObject Tachie, float setAlpha)
    {
        if(Tachie == Tachie1)
        {
            Tachie1Alpha = setAlpha;
        }
        else if(Tachie == Tachie2)
        {
            Tachie2Alpha = setAlpha;
        }
        else if(Tachie == Tachie3)
        {
            Tachie3Alpha = setAlpha;
        }
    }

    /// <summary>
    /// Records the resource name shown in a slot, or 00 when it is empty. save() writes these
    /// names, and spriteChange uses 00 to decide whether to fade in.
    /// </summary>
    void setTachieStorage(GameObject tachie,string setName)
    {
        if(tachie == Tachie1)
        {
            TACHIE1 = setName;
        }
        else if(tachie == Tachie2)
        {
            TACHIE2 = setName;
        }
        else if(tachie == Tachie3)
        {
            TACHIE3 = setName;
        }
    }

    /// <summary>
    /// Returns the recorded name for a slot; an object that is not one of the three slots reads as
    /// 00.
    /// </summary>
    string getTachieStorage(GameObject tachie)
    {
        if(tachie == Tachie1)
        {
            return TACHIE1;
        }
        else if(tachie == Tachie2)
        {
            return TACHIE2;
        }
        else if(tachie == Tachie3)
        {
            return TACHIE3;
        }
        return "00";
    }

    /// <summary>
    /// Fades a slot from 0 to resultAlpha over 0.1 seconds using the default easing, with backCount
    /// held at 1 meanwhile. The slot is moved to sibling index 11 first.
    /// </summary>
    IEnumerator tachieFadeIn(GameObject Tachie, float resultAlpha = 1f)
    {
        backCount = 1;
        float tachieStartTime = Time.time;
        float duration = 0.1f;

        Tachie.GetComponent<CanvasGroup>().alpha = 0f;
        Tachie.transform.SetSiblingIndex(11);

        while(Time.time - tachieStartTime <= duration)
        {
            Tachie.GetComponent<CanvasGroup>().alpha = 0f + resultAlpha * nomalAnimationCurve.Evaluate((Time.time - tachieStartTime)/duration);
            yield return 0;
        }

        Tachie.GetComponent<CanvasGroup>().alpha = resultAlpha;
        backCount = 0;
    }

    /// <summary>
    /// Fades a slot from its current alpha to 0 over 0.1 seconds with input blocked. With
    /// nextFadeIn it then loads nextSpriteName the way spriteChange does and, after 0.05 seconds,
    /// starts tachieFadeIn; a nextSpriteName of 0 leaves the slot invisible and 00 empties it.
    /// Without nextFadeIn the slot is emptied.
    /// </summary>
    IEnumerator tachieFadeOut(GameObject Tachie, bool nextFadeIn = false, Image tachie = null, string nextSpriteName = null)
    {
        backCount = 1;
        float tachieStartTime = Time.time;
        float duration = 0.1f;
        float initAlpha = Tachie.GetComponent<CanvasGroup>().alpha;

        while(Time.time - tachieStartTime <= duration)
        {
            Tachie.GetComponent<CanvasGroup>().alpha = initAlpha - initAlpha * nomalAnimationCurve.Evaluate((Time.time - tachieStartTime)/duration);
            yield return 0;
        }

        if (nextFadeIn)
        {
            Tachie.GetComponent<CanvasGroup>().alpha = 0f;

            if(nextSpriteName != "0")
            {
                if (nextSpriteName == "00")
                {
                    // An emptied slot becomes the first sibling with alpha 1 again, so a later
                    // instant sprite change shows it without needing a fade.
                    Tachie.transform.SetAsFirstSibling();
                    Tachie.GetComponent<CanvasGroup>().alpha = 1f;
                    setTachieStorage(Tachie,"00");
                }
                else
                {
                    int find = nextSpriteName.IndexOf("^");
                    if (find == -1)
                    {
                        tachie.sprite = Resources.Load<Sprite>("Tachie/" + nextSpriteName);
                        // The layout position is applied first; in the ^ form, the given x, y,
                        // scale and rotation then override it.
                        tachiePosition(Tachie);

                        setTachieStorage(Tachie,nextSpriteName);

                        yield return new WaitForSeconds(0.05f);
                        StartCoroutine(tachieFadeIn(Tachie));
                    }
                    else
                    {

                        string[] nextSpriteSplit = nextSpriteName.Split('^');

                        tachie.sprite = Resources.Load<Sprite>("Tachie/" + nextSpriteSplit[0]);
                        tachiePosition(Tachie);
                        Tachie.transform.localPosition = new Vector2(float.Parse(nextSpriteSplit[1]), float.Parse(nextSpriteSplit[2]));

                        if (nextSpriteSplit.Length >= 5)
                        {
                            Tachie.transform.localScale = new Vector2(float.Parse(nextSpriteSplit[3]), float.Parse(nextSpriteSplit[4]));
                        }

                        float resultAlpha = (nextSpriteSplit.Length < 6) ? 1f : float.Parse(nextSpriteSplit[5]);

                        if (nextSpriteSplit.Length >= 7)
                        {
                            Tachie.transform.rotation = Quaternion.Euler(0, 0, float.Parse(nextSpriteSplit[6]));
                        }
                        setTachieStorage(Tachie,nextSpriteSplit[0]);

                        yield return new WaitForSeconds(0.05f);
                        StartCoroutine(tachieFadeIn(Tachie, resultAlpha));
                    }

                }
            }
        }
        else
        {
            Tachie.transform.SetAsFirstSibling();//表示位置
            Tachie.GetComponent<CanvasGroup>().alpha = 1f;//透過防止
            setTachieStorage(Tachie,"00");
            backCount = 0;
        }
    }

    //------------------------------------------------------------------------------------------------------------------

    void soundSetup()
    {
//BGM:/SE:stop/BGM:stop:SE:CV
//BGM:00^0:SE
//BGM:悲しき光^0.5:SE
//BGM:stop
//BGM:SE
//SE:stop -> SE_00/BGM_00/CV_00
//SE^0.5
//SE:5
//SE:0

        int check = soundNekko.IndexOf(":");
        if(check == -1)//:がない時、BGM のみを設定していることになる
        {
            bgmSetup(soundNekko);
        }
        else
        {
            // Two parts set BGM and SE; three or more set BGM, SE and voice, and further parts are
            // ignored. For example, bgm01^2:door starts bgm01 with a 2-second fade-in and plays
            // the door SE.
            string[] soundArray = soundNekko.Split(':');

            if(soundArray.Length == 2)
            {
                bgmSetup(soundArray[0]);
                seSetup(soundArray[1]);
            }
            else
            {
                bgmSetup(soundArray[0]);
                seSetup(soundArray[1]);
                cvSetup(soundArray[2]);
            }
        }
    }

    /// <summary>
    /// BGMの設定
    /// </summary>
    void bgmSetup(string bgmName)
    {
        if(bgmName != "0")//0 は何も変更しない
        {
            // bgmName is name or name^seconds. With ^ the change fades over the given seconds;
            // without it the change is instant. A name of 00 stops the BGM.
            string bgmStorageName = string.Empty;
            float duration = 0f;//いつもの　Action は0秒で

            int check = bgmName.IndexOf("^");
            if(check == -1)//^なし
            {
                bgmStorageName = bgmName;
            }
            else //^あり
            {
                string[] bgmArray = bgmName.Split('^');

                bgmStorageName = bgmArray[0];
                duration = float.Parse(bgmArray[1]);
            }

            // BGM records only the name for save(). load() later passes it back through
            // soundSetup, where it starts without a fade.
            BGM = bgmStorageName;

            //再生準備
            if(bgmStorageName == "00")
            {
                if(check == -1)
                {
                    bgmPlayer.Stop();
                }
                else
                {
                    StartCoroutine(bgmFade(false,duration));
                }
            }
            else
            {
                // The clip is set to loop and replaces whatever clip the player held.
                bgmPlayer.clip = Resources.Load<AudioClip>("Sound/Bgm/" + bgmStorageName);
                bgmPlayer.loop = true;

                if(check == -1)
                {
                    bgmPlayer.Play();
                }
                else
                {
                    StartCoroutine(bgmFade(true,duration));
                }
            }
        }
    }

    /// <summary>
    /// 背景音のフェードイン、フェードアウト
    /// </summary>
    IEnumerator bgmFade(bool play,float Duration)
    {
        //play true = fadeIn false = fadeOut

        float bgmFadeStartTime = Time.time;
        // A fade-in starts playback at volume 0 and rises to the player's volume; a fade-out falls
        // from that volume to 0 and then stops. The volume is restored at the end, so with 0.5 the
        // fade runs 0→0.5 or 0.5→0 and the volume is 0.5 afterwards in both cases.
        float duration = !skip ? Duration : skipDuration;

        if(play)
        {
            bgmPlayer.Play();
        }

        var initVolume = bgmPlayer.volume;
        var startVolume = !play ? initVolume : 0f;
        var moveVolume = !play ? -initVolume : initVolume;

        while(Time.time - bgmFadeStartTime <= duration)
        {
            bgmPlayer.volume = startVolume + moveVolume * nomalAnimationCurve.Evaluate((Time.time - bgmFadeStartTime)/duration);
            yield return 0;
        }

        if(!play)
        {
            bgmPlayer.volume = 0f;//何故かフェードアウトの時完璧に0にならない事があった対策
            bgmPlayer.Stop();
        }
        bgmPlayer.volume = initVolume;
    }

    /// <summary>
    /// SEの設定
    /// </summary>
    void seSetup(string seName)
    {
        if(seName != "0")//0 は何も変更しない
        {
            // 00 stops the SE player. Any other name plays that clip from Sound/Se/ on the single
            // SE player, cutting off the previous sound.
            if(seName == "00")
            {
                sePlayer.Stop();
            }
            else
            {
                sePlayer.clip = Resources.Load<AudioClip>("Sound/Se/" + seName);
                sePlayer.Play();
            }
        }
    }

    /// <summary>
    /// Plays Sound/Cv/&lt;cvName&gt; on the voice player; unlike BGM and SE, there is no 0 or 00
    /// value. autoSetup waits for this player to finish before advancing.
    /// </summary>
    void cvSetup(string cvName)
    {
        cvPlayer.clip = Resources.Load<AudioClip>("Sound/Cv/" + cvName);
        cvPlayer.Play();
    }
    //------------------------------------------------------------------------------------------------------------------

    void nameSetup()
    {
        // NAME records the name for save(). 0 hides the name frame at once. Any other value sets
        // the text and shows the frame only when no background is set; otherwise the background
        // transition fades the frame in.
        NAME = nameNekko;

        if(nameNekko == "0")
        {
            NameFrame.GetComponent<CanvasGroup>().alpha = 0f;
        }
        else
        {
            nameText.text = nameNekko;
            if(backNekko == "0")
            {
                NameFrame.GetComponent<CanvasGroup>().alpha = 1f;
            }
        }
    }

    /// <summary>
    /// While skip or auto is running, a press only stops them. Otherwise, unless input is blocked,
    /// the press finishes typing text or toggles the option panel. Opening pauses the BGM only if
    /// it was playing, so closing can resume it.
    /// </summary>
    public void optionSetup()
    {
        if(skip || auto)
        {
            skipStop();
            autoStop();
            return;
        }
        if(backCount != 1)
        {
            if(displayCount == 0)
            {
                if(optionCount == 0)
                {
                    optionCount = 1;
                    Option.transform.SetAsLastSibling();
                    optionButton.transform.SetAsLastSibling();

                    //Bgm一時停止
                    if(bgmPlayer.isPlaying)
                    {
                        bgmPlayer.Pause();
                        bgmPause = true;
                    }
                }
                else
                {
                    optionRemove();
                }
            }
            else
            {
                textEnd();
            }
        }
    }
    /// <summary>
    /// Closes the option panel by making it the first sibling, clears optionCount so the Jump
    /// button works again, and resumes the BGM if opening had paused it.
    /// </summary>
    void optionRemove()
    {
        Option.transform.SetAsFirstSibling();
        optionCount = 0;
        //Bgm再生の再開
        if(bgmPause)
        {
            bgmPlayer.Play();
            bgmPause = false;
        }
    }

    /// <summary>
    /// Builds the backlog from the up to 50 lines before the current one, oldest first, skipping
    /// indices below 0. Each line is split on '/': field 3 is the speaker (0 for none) and field 4
    /// the text, and a line with six or more fields ends with a line break.
    /// </summary>
    public void backlogSetup()
    {
        if(backCount != 1)
        {
            if(displayCount == 0)
            {
                // optionCount makes the Jump button ignore presses while the backlog is open.
                optionCount = 1;
                string setBacklog = string.Empty;
                backlog.transform.SetAsLastSibling();

                //前回からの文章を表示する（50文で初期化）
                for (int i = 50; i > 0; i--)
                {
                    if(mainCount - i >= 0)
                    {
                        string backlogLine = firstArray[mainCount- i];
                        string[] backlogLineSplit = backlogLine.Split('/');

                        if(backlogLineSplit.Length > 2)
                        {
                            string name = backlogLineSplit[3];
                            string textData = backlogLineSplit[4];

                            if(name != "0")
                            {
                                setBacklog += "\n" + name;
                            }
                            setBacklog += textData;
                            if(backlogLineSplit.Length >= 6)
                            {
                                setBacklog += "\n";
                            }
                        }
                    }
                }

                string textSetup = string.Empty;

                // Action parts between '|' are dropped and only even parts are kept, so
                // Hi|pyon:1|there becomes Hithere.
                int check = setBacklog.IndexOf("|");
                if(check == -1)
                {
                    textSetup = setBacklog;
                }
                else
                {
                    string[] textSplit = setBacklog.Split('|');
                    for (int i = 0; i < textSplit.Length; i++)
                    {
                        if(i%2 == 0)
                        {
                            textSetup += textSplit[i];
                        }
                    }
                }

                backlogText.text = textSetup;
                // The scroll panel is reset to y -560 each time the backlog opens.
                backlogPanel.GetComponent<RectTransform>().localPosition = new Vector2(0,-560);

            }
            else
            {
                textEnd();
            }
        }
    }
    /// <summary>
    /// Closes the backlog and runs optionRemove, which clears optionCount and resumes a paused BGM.
    /// </summary>
    public void backlogExit()
    {
        backlog.transform.SetAsFirstSibling();
        optionRemove();
    }

    /// <summary>
    /// Shows the config panel and loads the saved values into the sliders, with defaults of 0.05
    /// seconds per character and 0.5 volume.
    /// </summary>
    public void configSetup()
    {
        Config.transform.SetAsLastSibling();
        textSpeedSlider.value = PlayerPrefs.GetFloat("TEXTSPEED",0.05f);
        bgmVolumeSlider.value = PlayerPrefs.GetFloat("BGMVOLUME",0.5f);
        seVolumeSlider.value = PlayerPrefs.GetFloat("SEVOLUME",0.5f);
        cvVolumeSlider.value = PlayerPrefs.GetFloat("CVVOLUME",0.5f);
    }
    /// <summary>
    /// Applies a new text speed at once and stores it under TEXTSPEED.
    /// </summary>
    public void updateTextSpeed(float speed)
    {
        textSpeed = speed;
        PlayerPrefs.SetFloat("TEXTSPEED",speed);
    }
    /// <summary>
    /// Applies the BGM volume and stores it; a later bgmFade returns the player to this value when
    /// it ends.
    /// </summary>
    public void updateBgmVolume(float volume)
    {
        bgmPlayer.volume = volume;
        PlayerPrefs.SetFloat("BGMVOLUME",volume);
    }
    /// <summary>
    /// Applies and stores the SE volume; the typing-sound players in sePlayerArray are not changed
    /// here.
    /// </summary>
    public void updateSeVolume(float volume)
    {
        sePlayer.volume = volume;
        PlayerPrefs.SetFloat("SEVOLUME",volume);
    }
    /// <summary>
    /// Applies and stores the voice volume.
    /// </summary>
    public void updateCvVolume(float volume)
    {
        cvPlayer.volume = volume;
        PlayerPrefs.SetFloat("CVVOLUME",volume);
    }
    /// <summary>
    /// Closes only the config panel; the option panel and optionCount stay as they are.
    /// </summary>
    public void configBack()
    {
        Config.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Closes the config panel and the options together.
    /// </summary>
    public void configExit()
    {
        Config.transform.SetAsFirstSibling();
        optionRemove();
    }

    /// <summary>
    /// Applies the stored text speed and volumes, with the same defaults as configSetup.
    /// </summary>
    void configValueSetup()
    {
        textSpeed = PlayerPrefs.GetFloat("TEXTSPEED",0.05f);
        bgmPlayer.volume = PlayerPrefs.GetFloat("BGMVOLUME",0.5f);
        sePlayer.volume = PlayerPrefs.GetFloat("SEVOLUME",0.5f);
        cvPlayer.volume = PlayerPrefs.GetFloat("CVVOLUME",0.5f);
    }

    /// <summary>
    /// Opens the slot panel in save mode; saveLoadKakuninTrue reads saveLoadCount to choose save.
    /// </summary>
    public void saveSetup()
    {
        saveLoadCount = 1;
        saveLoad.transform.SetAsLastSibling();

        saloTextSetup();
    }

    /// <summary>
    /// Opens the slot panel in load mode.
    /// </summary>
    public void loadSetup()
    {
        saveLoadCount = 2;
        saveLoad.transform.SetAsLastSibling();

        saloTextSetup();
    }

    /// <summary>
    /// Labels the twelve slots from keys SAVEDATA1 to SAVEDATA12, where slot i uses label i-1. A
    /// saved slot shows its time field, the part before the first '@'; an empty slot shows a zero
    /// placeholder.
    /// </summary>
    void saloTextSetup()
    {
        saloTextArray = new Text[]{ saloText1,saloText2,saloText3,saloText4,saloText5,saloText6,saloText7,saloText8,saloText9,saloText10,saloText11,saloText12};
        for (int i = 1; i <= saloTextArray.Length; i++)
        {
            string getData = PlayerPrefs.GetString("SAVEDATA" + i,"none");
            if(getData == "none")
            {
                saloTextArray[i-1].text = "00/00/00 00:00";
            }
            else
            {
                string[] getDataSplit = getData.Split('@');
                saloTextArray[i-1].text = getDataSplit[0];
            }
        }
    }

    /// <summary>
    /// Closes the slot panel but leaves the options open.
    /// </summary>
    public void saveLoadBack()
    {
        saveLoad.transform.SetAsFirstSibling();
        saveLoadCount = 0;
    }

    /// <summary>
    /// Closes the slot panel and the options.
    /// </summary>
    public void saveLoadExit()
    {
        saveLoad.transform.SetAsFirstSibling();
        optionRemove();
        saveLoadCount = 0;
    }

    /// <summary>
    /// Shows the confirmation and remembers the slot number the player picked.
    /// </summary>
    public void saloKakuninSetup(int Number)
    {
        saloKakunin.transform.SetAsLastSibling();
        saveLoadNumber = Number;
    }

    /// <summary>
    /// A saveLoadCount of 1 saves into the chosen slot; any other value loads from it.
    /// </summary>
    public void saveLoadKakuninTrue()
    {
        if(saveLoadCount == 1)
        {
            save();
        }
        else
        {
            load();
        }
    }

    /// <summary>
    /// Cancels by hiding the confirmation; the slot panel stays open.
    /// </summary>
    public void saveLoadKakuninFalse()
    {
        saloKakunin.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Flattens the scene into one '@'-separated string of 17 fields in this order: time, scenario
    /// name, line, background, portraits, BGM, name, flags, weather, condition, letterbox, added
    /// images, masks, animations, touch-enabled tweens, sequences and segment count. load() reads
    /// the fields back by the same indices.
    /// </summary>
    void save()
    {
        //日付
        string month = System.DateTime.Now.Month.ToString().Length == 2 ? System.DateTime.Now.Month.ToString() : "0" + System.DateTime.Now.Month.ToString();
        // Each part below 10 gets a leading zero, so a day of 7 becomes 07 and the label keeps a
        // fixed width.
        string day = System.DateTime.Now.Day.ToString().Length == 2 ? System.DateTime.Now.Day.ToString() : "0" + System.DateTime.Now.Day.ToString();
        string hour = System.DateTime.Now.Hour.ToString().Length == 2 ? System.DateTime.Now.Hour.ToString() : "0" + System.DateTime.Now.Hour.ToString();
        string min = System.DateTime.Now.Minute.ToString().Length == 2 ? System.DateTime.Now.Minute.ToString() : "0" + System.DateTime.Now.Minute.ToString();
        string time = System.DateTime.Now.Year.ToString() + "/" + month + "/" + day + " " + hour + ":" + min;
        //セーブデータ
        string textNumber;
        if(mainCount == endCount)//最後の文でセーブされるのを防ぐ
        {
            textNumber = (endCount - 1).ToString();
        }
        else
        {
            textNumber = mainCount.ToString();
        }

        string textHideCondition = this.textHideCondition == false ? "false" : "true" ;
        // The background field, for example 03^1^1^0^0:black^5:false, stores BACK with Back's
        // current scale and position, followed by a fixed 5-second black transition and the
        // text-hide state, so load() can replay it through backSetup.
        string backField = BACK + "^" + Back.transform.localScale.x + "^" + Back.transform.localScale.y + "^" + Back.transform.localPosition.x + "^" + Back.transform.localPosition.y + ":black^5:" + textHideCondition;

        // Portraits are stored as TACHIELENGTH followed by name^x^y^scaleX^scaleY^alpha^rotation
        // for each of the three slots, separated by '/'. load() joins the slot entries with ':'
        // into the form spriteChange parses.
        string tachieField = TACHIELENGTH + "/" + TACHIE1 + "^" + Tachie1.transform.localPosition.x + "^" + Tachie1.transform.localPosition.y + "^" + Tachie1.transform.localScale.x + "^" + Tachie1.transform.localScale.y + "^" + Tachie1.GetComponent<CanvasGroup>().alpha + "^" + Tachie1.transform.localEulerAngles.z
                + "/" + TACHIE2 + "^" + Tachie2.transform.localPosition.x + "^" + Tachie2.transform.localPosition.y + "^" + Tachie2.transform.localScale.x + "^" + Tachie2.transform.localScale.y + "^" + Tachie2.GetComponent<CanvasGroup>().alpha + "^" + Tachie2.transform.localEulerAngles.z
                + "/" + TACHIE3 + "^" + Tachie3.transform.localPosition.x + "^" + Tachie3.transform.localPosition.y + "^" + Tachie3.transform.localScale.x + "^" + Tachie3.transform.localScale.y + "^" + Tachie3.GetComponent<CanvasGroup>().alpha + "^" + Tachie3.transform.localEulerAngles.z;

        // Flags are stored as five ':'-separated counters.
        string flg = flg1.ToString() + ":" + flg2.ToString() + ":" + flg3.ToString() + ":" + flg4.ToString() + ":" + flg5.ToString();

        GameObject[] addImageArrayForemost = GameObject.FindGameObjectsWithTag("AddImageForemost");
        GameObject[] addImageArrayFront = GameObject.FindGameObjectsWithTag("AddImageFront");
        GameObject[] addImageArrayBack = GameObject.FindGameObjectsWithTag("AddImageBack");

        string addImageField = string.Empty;
        bool noAddImage = true;

        // Groups are written as foremost/..., front/... and back/..., joined by '|', with each
        // group's entries coming from addImageData. With no added images at all the field is 00.
        if(addImageArrayForemost.Length > 0)
        {
            addImageField += "|foremost" + addImageData(addImageArrayForemost);
            noAddImage = false;
        }
        if(addImageArrayFront.Length > 0)
        {
            addImageField += "|front" + addImageData(addImageArrayFront);
            noAddImage = false;
        }
        if(addImageArrayBack.Length > 0)
        {
            addImageField += "|back" + addImageData(addImageArrayBack);
            noAddImage = false;
        }

        if(noAddImage)
        {
            addImageField = "00";
        }
        else
        {
            // The leading '|' is removed.
            addImageField = addImageField.Substring(1,addImageField.Length-1);
        }

        string addMaskField = string.Empty;
        GameObject[] addMaskArray = GameObject.FindGameObjectsWithTag("AddMask");

        if(addMaskArray.Length > 0)
        {
            addMaskField = addMaskData(addMaskArray);
        }
        else
        {
            addMaskField = "00";
        }

        string animationField = string.Empty;
        if(animationCheckArray != null)
        {
            // Animation and tween entries for added images carry the object name addImage¥name.
            // Splitting at ¥ and cutting the 8 characters addImage from the first part turns
            // animation:addImage¥cat:a^b:0.5:true:2 into animation:cat:a^b:0.5:true:2, the same
            // shape as the action that started it.
            foreach(string entry in animationCheckArray)
            {
                if(entry != string.Empty)
                {
                    int check = entry.IndexOf("¥");
                    if(check == -1)
                    {
                        animationField += "/" + entry;
                    }
                    else
                    {
                        string[] entrySplit = entry.Split('¥');
                        animationField += "/" + entrySplit[0].Substring(0,entrySplit[0].Length-8) + entrySplit[1];
                    }
                }
            }
        }
        if(animationField == string.Empty)
        {
            animationField = "00";
        }

        string touchEnabledField = string.Empty;
        if(touchEnabledCheckArray != null)
        {
            // The same conversion for tween entries: fade:addImage¥cat:0:1:2:true becomes
            // fade:cat:0:1:2:true, which actionSetup accepts as a fade action.
            foreach(string entry in touchEnabledCheckArray)
            {
                if(entry != string.Empty)
                {
                    int check = entry.IndexOf("¥");
                    if(check == -1)
                    {
                        touchEnabledField += "/" + entry;
                    }
                    else
                    {
                        string[] entrySplit = entry.Split('¥');
                        touchEnabledField += "/" + entrySplit[0].Substring(0,entrySplit[0].Length-8) + entrySplit[1];
                    }
                }
            }
        }
        if(touchEnabledField == string.Empty)
        {
            touchEnabledField = "00";
        }

        string sequenceField = string.Empty;
        if(sequenceCheckArray != null)
        {
            // Sequence entries keep their name|step form, and actionSequence resumes from that
            // step.
            foreach(string entry in sequenceCheckArray)
            {
                if(entry != string.Empty)
                {
                    sequenceField += "/" + entry;
                }
            }
        }
        if(sequenceField == string.Empty)
        {
            sequenceField = "00";
        }

        string saveData = time + "@" + novelName + "@" + textNumber + "@" + backField +  "@" + tachieField + "@" + BGM + "@" + NAME + "@" + flg + "@" + WEATHER + "@" + CONDITION +  "@" + LETTERBOX + "@" + addImageField + "@" + addMaskField + "@" + animationField + "@" + touchEnabledField + "@" + sequenceField + "@" + textStopCount;
        // The slot key is SAVEDATA followed by the chosen number, and the read markers are stored
        // on every save.
        PlayerPrefs.SetString("SAVEDATA" + saveLoadNumber,saveData);
        PlayerPrefs.SetString("READDATA",readData);
        PlayerPrefs.Save();

        Debug.Log(saveData);

        // After saving, both dialogs and the options close.
        saloKakunin.transform.SetAsFirstSibling();
        saveLoad.transform.SetAsFirstSibling();
        optionRemove();
        saveLoadCount = 0;
    }

    /// <summary>
    /// Writes one entry per image: /sprite:width:height:x:y:name:scaleX:scaleY:alpha:rotation. The
    /// sprite name is the text before the first space of Sprite.ToString(), and the object name
    /// loses its 9-character addImage¥ prefix.
    /// </summary>
    string addImageData(GameObject[] addImageArray)
    {
        string returnData = string.Empty;
        foreach(GameObject obj in addImageArray)
        {
            RectTransform rect = obj.GetComponent<RectTransform>();

            string[] nameSplit = obj.GetComponent<Image>().sprite.ToString().Split(' ');
            returnData += "/" +
                        nameSplit[0] + ":" +
                        rect.sizeDelta.x + ":" + rect.sizeDelta.y + ":" + obj.transform.localPosition.x + ":" + obj.transform.localPosition.y + ":" + obj.name.Substring(9,obj.name.Length-9) + ":" +
                        obj.transform.localScale.x + ":" + obj.transform.localScale.y + ":" + obj.GetComponent<CanvasGroup>().alpha + ":" + obj.transform.localEulerAngles.z;
        }
        return returnData;
    }

    /// <summary>
    /// Writes one block per mask, each starting with '|'. A block holds an addMask action followed
    /// by scaleTo and rotateTo actions, joined by '^', and then one addMaskChild^scaleTo^rotateTo
    /// group per child, with groups separated by '/'. load() splits this back on '|', '/' and '^'
    /// into action fields.
    /// </summary>
    string addMaskData(GameObject[] addMaskArray)
    {
        string returnData = string.Empty;

        foreach(GameObject mask in addMaskArray)
        {
            RectTransform rect = mask.GetComponent<RectTransform>();

            // The mask's layer index becomes its position word: 8 is back, 9 front, 10 foremost,
            // and anything else front.
            string position = mask.layer == 8 ? "back" : mask.layer == 9 ? "front" : mask.layer == 10 ? "foremost" : "front";

            string maskName = mask.name.Substring(9,mask.name.Length-9);

            returnData += "|addMask:" + rect.sizeDelta.x + ":" + rect.sizeDelta.y + ":" + mask.transform.localPosition.x + ":" + mask.transform.localPosition.y + ":" + position + ":" + mask.GetComponent<CanvasGroup>().alpha + ":" + maskName + "^" + "scaleTo:" + maskName + ":" + mask.transform.localScale.x + ":" + mask.transform.localScale.y + ":0" + "^" + "rotateTo:" + maskName + ":" + mask.transform.localEulerAngles.z + ":0/";

            foreach(Transform child in mask.transform)
            {
                string[] nameSplit = child.GetComponent<Image>().sprite.ToString().Split(' ');
                RectTransform rectChild = child.GetComponent<RectTransform>();

                // Child layers 12 and 13 are written as Back and Tachie and any other layer as
                // AddImage, the folder names addMaskChild loads from.
                string layerType = child.gameObject.layer == 12 ? "Back" : child.gameObject.layer == 13 ? "Tachie" : "AddImage";

                string childName = child.gameObject.name.Substring(9,child.name.Length-9);

                returnData += "addMaskChild:" + maskName + ":" + layerType + ":" + nameSplit[0] + ":" + rectChild.sizeDelta.x + ":" + rectChild.sizeDelta.y + ":" + child.localPosition.x + ":" + child.localPosition.y + ":" + childName + "^" + "scaleTo:" + childName + ":" + child.localScale.x + ":" + child.localScale.y + ":0" + "^" + "rotateTo:" + childName + ":" + child.localEulerAngles.z + ":0" + "/";
            }
            // The trailing '/' of the last group is cut.
            returnData = returnData.Substring(0,returnData.Length-1);
        }
        return returnData;
    }

    /// <summary>
    /// For an empty slot this only closes the confirmation. Otherwise it clears the current scene,
    /// turns the saved fields into a '/'-separated action line in loadData, and starts backSetup;
    /// the black transition then runs backEnd and with it the rebuilt text, sound and actions.
    /// </summary>
    void load()
    {
        if(PlayerPrefs.GetString("SAVEDATA" + saveLoadNumber,"none") == "none")
        {
            saloKakunin.transform.SetAsFirstSibling();
        }
        else
        {
            // stateLoad stays true only until this method returns. StartCoroutine runs a coroutine
            // up to its first yield before returning, so any stateLoad check a transition makes
            // there still sees true.
            stateLoad = true;

            //最初に変数を初期化する
            BACK = "0";
            BGM = "00";
            NAME = "00";
            TACHIELENGTH = "00";
            TACHIE1 = "00";
            TACHIE2 = "00";
            TACHIE3 = "00";
            WEATHER = "00";
            CONDITION = "00";
            LETTERBOX = "00";

            select.transform.SetAsFirstSibling();
            saloKakunin.transform.SetAsFirstSibling();
            saveLoad.transform.SetAsFirstSibling();
            Option.transform.SetAsFirstSibling();

            // Audio stops so the saved BGM can start fresh in backEnd.
            bgmPlayer.Stop();
            sePlayer.Stop();

            //天候初期化
            if(weather)
            {
                Destroy(weather);
            }

            GameObject conditionLetterBox = GameObject.Find("ConditionLetterBox(Clone)");
            if(conditionLetterBox)
            {
                Destroy(conditionLetterBox);
            }

            // Removing an animation or tween entry makes its coroutine stop at its next check. The
            // foreach keeps walking the array it started with even though each call replaces the
            // field.
            if(animationCheckArray != null)
            {
                foreach(string entry in animationCheckArray)
                {
                    if(entry != string.Empty)
                    {
                        string[] entrySplit = entry.Split(':');
                        animationStopEnd(GameObject.Find(entrySplit[1]));
                    }
                }
            }

            if(touchEnabledCheckArray != null)
            {
                foreach(string entry in touchEnabledCheckArray)
                {
                    if(entry != string.Empty)
                    {
                        string[] entrySplit = entry.Split(':');
                        touchEnabledStop(entrySplit[0],GameObject.Find(entrySplit[1]).name);
                    }
                }
            }

            // Clearing the sequence list makes every running actionSequence stop before its next
            // step.
            sequenceCheckArray = null;

            GameObject[] addImageArrayForemost = GameObject.FindGameObjectsWithTag("AddImageForemost");
            GameObject[] addImageArrayFront = GameObject.FindGameObjectsWithTag("AddImageFront");
            GameObject[] addImageArrayBack = GameObject.FindGameObjectsWithTag("AddImageBack");
            GameObject[] addMaskArray = GameObject.FindGameObjectsWithTag("AddMask");

            // Added images and masks are destroyed here and rebuilt later from the slot's actions.
            foreach(GameObject obj in addImageArrayForemost)
            {
                Destroy(obj);
            }
            foreach(GameObject obj in addImageArrayFront)
            {
                Destroy(obj);
            }
            foreach(GameObject obj in addImageArrayBack)
            {
                Destroy(obj);
            }
            foreach(GameObject obj in addMaskArray)
            {
                Destroy(obj);
            }

            //セーブデータの呼出し
            string[] loadArray = PlayerPrefs.GetString("SAVEDATA" + saveLoadNumber).Split('@');

            novelName = loadArray[1];
            mainCount = int.Parse(loadArray[2]);
            // A slot holds only the novel's name and line, so the open scenario is read again.
            loadNovel(string.Join("@", firstArray));

            secondArray = firstArray[mainCount].Split('/');
            // A plain voice line is all text; the space stands for the character dropped below.
            if(secondArray.Length < 5) secondArray = new string[]{ "0", "0", "0", "0", " " + firstArray[mainCount] };
            //調整
            string loadData = secondArray[0] + "/" + secondArray[1] + "/" + secondArray[2] + "/" + secondArray[3] + "/" + secondArray[4] + "/";

            // backNekko now holds the saved background field. Because it is not 0, tachieSetup
            // below swaps portraits instantly instead of fading them.
            backNekko = loadArray[3];

            string[] tachieSplit = loadArray[4].Split('/');

            // The saved count decides how many slot entries form tachieNekko. 0 and 00 both clear,
            // and the entries are joined with ':' as tachieSetup expects.
            switch (tachieSplit[0])
            {
                case "0":
                case "00":
                tachieNekko = "00";
                break;

                case "1"://一人
                tachieNekko = tachieSplit[1];
                break;

                case "2"://二人
                tachieNekko = tachieSplit[1] + ":" + tachieSplit[2];
                break;

                case "3"://三人
                tachieNekko = tachieSplit[1] + ":" + tachieSplit[2] + ":" + tachieSplit[3];
                break;
            }
            // Portraits are placed now, before the transition starts.
            tachieSetup();

            soundNekko = loadArray[5];
            // A saved name of 00 means no name and becomes 0, which nameSetup treats as hidden.
            nameNekko = loadArray[6] == "00" ? "0" : loadArray[6];

            string[] flg = loadArray[7].Split(':');
            flg1 = int.Parse(flg[0]);
            flg2 = int.Parse(flg[1]);
            flg3 = int.Parse(flg[2]);
            flg4 = int.Parse(flg[3]);
            flg5 = int.Parse(flg[4]);

            // mainText is what textSetup in backEnd will show.
            mainText = secondArray[4].Substring(1,secondArray[4].Length-1);
            MainText.text = string.Empty;

            // Weather, condition and letterbox values are already action strings (rainS,
            // slide:30.0, letterbox), so they are appended as actions.
            if(loadArray[8] != "00")
            {
                loadData = loadData + loadArray[8] + "/";
            }
            if(loadArray[9] != "00")
            {
                loadData = loadData + loadArray[9] + "/";
            }
            if(loadArray[10] != "00")
            {
                loadData = loadData + loadArray[10] + "/";
            }
            // Each group has the form name/entry/entry. Each entry becomes three actions: addImage
            // with the group name as position, then scaleTo and rotateTo with duration 0.
            if(loadArray[11] != "00")
            {
                string[] addImageSplit = loadArray[11].Split('|');
                foreach(string split in addImageSplit)
                {
                    string[] data = split.Split('/');
                    for (int i = 1; i < data.Length; i++)
                    {
                        string[] addImageData = data[i].Split(':');

                        // Entry fields as addImageData wrote them: 0 sprite, 1–2 size, 3–4
                        // position, 5 name, 6–7 scale, 8 alpha, 9 rotation.
                        string addImage = "addImage:" + addImageData[0] + ":" + addImageData[1] + ":" + addImageData[2] + ":" + addImageData[3] + ":" + addImageData[4] + ":" + data[0] + ":" + addImageData[8] + ":" + addImageData[5];
                        string scale = "scaleTo:" + addImageData[5] + ":" + addImageData[6] + ":" + addImageData[7] + ":0";
                        string angle = "rotateTo:" + addImageData[5] + ":" + addImageData[9] + ":0";//rotate

                        loadData = loadData + addImage + "/" + scale + "/" + angle + "/";//rotate
                    }
                }
            }

            // Each mask block splits on '/' into the mask part and the child parts, and each part
            // splits on '^' into its three actions.
            if(loadArray[12] != "00")
            {
                string[] addMaskSplit = loadArray[12].Split('|');
                foreach(string addMask in addMaskSplit)
                {
                    // The first piece after splitting on '|' is empty, because each block starts
                    // with '|'.
                    if(addMask != string.Empty)
                    {
                        string[] maskParts = addMask.Split('/');
                        string[] mask = maskParts[0].Split('^');
                        loadData = loadData + mask[0] + "/" + mask[1] + "/" + mask[2] + "/";

                        for (int i = 1; i < maskParts.Length; i++)
                        {
                            string[] maskChild = maskParts[i].Split('^');
                            loadData = loadData + maskChild[0] + "/" + maskChild[1] + "/" + maskChild[2] + "/";
                        }
                    }
                }
            }

            // Animation, tween and sequence entries were saved in action form, so they are
            // appended unchanged.
            if(loadArray[13] != "00")
            {
                string[] animationSplit = loadArray[13].Split('/');

                foreach(string entry in animationSplit)
                {
                    if(entry != string.Empty)
                    {
                        loadData = loadData + entry + "/";
                    }
                }
            }

            if(loadArray[14] != "00")
            {
                string[] touchEnabledSplit = loadArray[14].Split('/');

                foreach(string entry in touchEnabledSplit)
                {
                    if(entry != string.Empty)
                    {
                        loadData = loadData + entry + "/";
                    }
                }
            }

            if(loadArray[15] != "00")
            {
                string[] sequenceSplit = loadArray[15].Split('/');

                foreach(string entry in sequenceSplit)
                {
                    if(entry != string.Empty)
                    {
                        loadData = loadData + entry + "/";
                    }
                }
            }
            // The saved segment count, together with textStopLoadCheck, makes textSetup redraw the
            // segments already shown without their actions.
            textStopCount = int.Parse(loadArray[16]);
            textStopLoadCheck = true;

            Debug.Log(loadData);
            // The trailing '/' leaves an empty last action, which matches no case in actionSetup.
            secondArray = loadData.Split('/');
            //プログラムを用いてその環境を作る
            backSetup();

            // Clearing slideCondition ends any slide pan that was running before the load.
            slideCondition = false;

            saveLoadCount = 0;
            optionCount = 0;
            stateLoad = false;
        }
    }

    /// <summary>
    /// Reads the line after the current one as a command: jump/&lt;name&gt; switches scenario,
    /// select/&lt;count&gt;/&lt;option&gt;/... shows 2–4 choices, fork/&lt;conditions&gt;... picks
    /// a scenario by flags, and fin does nothing.
    /// </summary>
    void selectSetup()
    {
        mainCount++;
        secondArray = firstArray[mainCount].Split('/');

        switch (secondArray[0])
        {
            case "jump":
            mainCount = 0;
            novelName = secondArray[1];
            loadNovel();
            mainUpdate();
            break;

            case "select":
            select.transform.SetAsLastSibling();

            selectArray1 = secondArray[2].Split(':');
            selectArray2 = secondArray[3].Split(':');
            // Options 3 and 4 are parsed only when the count calls for them.
            if(int.Parse(secondArray[1]) >= 3)
            {
                selectArray3 = secondArray[4].Split(':');
            }
            if(int.Parse(secondArray[1]) >= 4)
            {
                selectArray4 = secondArray[5].Split(':');
            }

            // Unneeded buttons are parked at y 300 and the used ones spaced evenly: 2 options at
            // 60 and -60, 3 at 100, 0 and -100, 4 at 120, 40, -40 and -120.
            switch (secondArray[1])
            {
                case "2":
                selectButton3.GetComponent<RectTransform>().localPosition = new Vector2(0,300);
                selectButton4.GetComponent<RectTransform>().localPosition = new Vector2(0,300);
                selectButton1.GetComponent<RectTransform>().localPosition = new Vector2(0,60);
                selectButton2.GetComponent<RectTransform>().localPosition = new Vector2(0,-60);
                selectText1.text = selectArray1[0];
                selectText2.text = selectArray2[0];
                break;

                case "3":
                selectButton4.GetComponent<RectTransform>().localPosition = new Vector2(0,300);
                selectButton1.GetComponent<RectTransform>().localPosition = new Vector2(0,100);
                selectButton2.GetComponent<RectTransform>().localPosition = new Vector2(0,0);
                selectButton3.GetComponent<RectTransform>().localPosition = new Vector2(0,-100);
                selectText1.text = selectArray1[0];
                selectText2.text = selectArray2[0];
                selectText3.text = selectArray3[0];
                break;

                case "4":
                selectButton1.GetComponent<RectTransform>().localPosition = new Vector2(0,120);
                selectButton2.GetComponent<RectTransform>().localPosition = new Vector2(0,40);
                selectButton3.GetComponent<RectTransform>().localPosition = new Vector2(0,-40);
                selectButton4.GetComponent<RectTransform>().localPosition = new Vector2(0,-120);
                selectText1.text = selectArray1[0];
                selectText2.text = selectArray2[0];
                selectText3.text = selectArray3[0];
                selectText4.text = selectArray4[0];
                break;
            }
            break;

            case "fork":
            // Each condition has the form n1:n2:n3:n4:n5:name, and the first one whose five
            // thresholds are all met by flg1–flg5 wins; with flg1 at 2, 1:0:0:0:0:routeA is
            // chosen. The last '/' field is never tested, and break leaves only the for loop.
            for (int i = 1; i < secondArray.Length-1; i++)
            {
                string[] forkArray = secondArray[i].Split(':');

                bool check1 = flg1 >= int.Parse(forkArray[0]);
                bool check2 = flg2 >= int.Parse(forkArray[1]);
                bool check3 = flg3 >= int.Parse(forkArray[2]);
                bool check4 = flg4 >= int.Parse(forkArray[3]);
                bool check5 = flg5 >= int.Parse(forkArray[4]);

                if(check1 && check2 && check3 && check4 && check5)
                {
                    mainCount = 0;
                    novelName = forkArray[5];
                    loadNovel();
                    mainUpdate();
                    break;
                }
            }
            break;

            case "fin":
            break;
        }
    }

    public void selectButton(int number)
    {//セレクト本体

        switch(number)
        {
            case 1:
            novelName = selectArray1[1];
            flgEdit(int.Parse(selectArray1[2]));
            break;

            case 2:
            novelName = selectArray2[1];
            flgEdit(int.Parse(selectArray2[2]));
            break;

            case 3:
            novelName = selectArray3[1];
            flgEdit(int.Parse(selectArray3[2]));
            break;

            case 4:
            novelName = selectArray4[1];
            flgEdit(int.Parse(selectArray4[2]));
            break;
        }

        select.transform.SetAsFirstSibling();
        mainCount = 0;
        loadNovel();
        mainUpdate();
    }

    /// <summary>
    /// Toggles the option panel from the select screen, without optionSetup's checks for skip,
    /// auto, busy text and backCount.
    /// </summary>
    public void selectOption()
    {
        if(optionCount == 0)
        {
            Option.transform.SetAsLastSibling();
            optionCount = 1;

            //Bgm一時停止
            if(bgmPlayer.isPlaying)
            {
                bgmPlayer.Pause();
                bgmPause = true;
            }
        }
        else
        {
            optionRemove();
        }
    }

    /// <summary>
    /// Raises one of the five counters by 1; numbers outside 1–5 change nothing.
    /// </summary>
    void flgEdit(int flgNumber)
    {
        switch(flgNumber)
        {
            case 1:
            flg1++;
            break;

            case 2:
            flg2++;
            break;

            case 3:
            flg3++;
            break;

            case 4:
            flg4++;
            break;

            case 5:
            flg5++;
            break;
        }
    }

    /// <summary>
    /// Fades the black cover out over 2.5 seconds (alpha is 1 minus startTransitCurve, so 1 to 0
    /// with the default curve) and moves it to y 1080. It then fades the option and backlog buttons
    /// the same way over 4 seconds.
    /// </summary>
    IEnumerator startTransit()
    {
        float transitStartTime = Time.time;
        float transitDuration = 2.5f;

        while(Time.time - transitStartTime <= transitDuration)
        {
            transitBlack.GetComponent<CanvasGroup>().alpha = 1f - 1f * startTransitCurve.Evaluate((Time.time - transitStartTime)/transitDuration);
            yield return 0;
        }

        transitBlack.GetComponent<CanvasGroup>().alpha = 0f;
        transitBlack.transform.localPosition = new Vector2(0,1080);


        float buttonStartTime = Time.time;
        float buttonDuration = 4f;

        while(Time.time - buttonStartTime <= buttonDuration)
        {
            optionButton.GetComponent<CanvasGroup>().alpha = 1f - 1f * startTransitCurve.Evaluate((Time.time - buttonStartTime)/buttonDuration);
            BacklogButton.GetComponent<CanvasGroup>().alpha = 1f - 1f * startTransitCurve.Evaluate((Time.time - buttonStartTime)/buttonDuration);
            yield return 0;
        }

        optionButton.GetComponent<CanvasGroup>().alpha = 0f;
        BacklogButton.GetComponent<CanvasGroup>().alpha = 0f;
    }
    /// <summary>
    /// Puts an opaque black cover in front of the canvas's other children and starts titleTransit.
    /// </summary>
    public void transitTitleScene()
    {
        transitBlackImage.color = new Color(0,0,0);
        transitBlack.transform.localPosition = Vector2.zero;
        transitBlack.transform.SetAsLastSibling();

        StartCoroutine(titleTransit());
    }

    /// <summary>
    /// Shows the title confirmation.
    /// </summary>
    public void titleKakuninSetup()
    {
        titleKakunin.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Hides the title confirmation.
    /// </summary>
    public void titleKakuninFalse()
    {
        titleKakunin.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Sets the cover's alpha to 1 minus titleTransitCurve over 1.5 seconds, then loads the Title
    /// scene.
    /// </summary>
    IEnumerator titleTransit()
    {
        float startTime = Time.time;
        float duration = 1.5f;

        while(Time.time - startTime <= duration)
        {
            transitBlack.GetComponent<CanvasGroup>().alpha = 1f - 1f * titleTransitCurve.Evaluate((Time.time - startTime)/duration);
            yield return 0;
        }
        SceneManager.LoadScene("Title");
    }

    /// <summary>
    /// Starts skip mode in a coroutine.
    /// </summary>
    public void skipButton()
    {
        StartCoroutine(skipSetup());
    }

    /// <summary>
    /// Closes the options, turns skip on, and presses mainButton every SkipDuration seconds until
    /// skipStop clears skip (called from optionSetup or scenarioStop). While skip runs, every timed
    /// effect reads skipDuration and textDisplay shows text whole.
    /// </summary>
    IEnumerator skipSetup()
    {
        if(optionCount != 0)
        {
            optionRemove();
        }
        skip = true;
        skipDuration = SkipDuration;

        // The option button is made invisible and scaled by 20 while skip runs; skipStop scales it
        // back to 1.
        optionButton.GetComponent<CanvasGroup>().alpha = 0f;
        optionButton.transform.localScale = new Vector2(20f,20f);

        while(skip)
        {
            mainButton();
            yield return new WaitForSeconds(SkipDuration);
        }
    }

    /// <summary>
    /// Ends skip. skip is cleared first, so the scaleTo below uses its own duration of 0.
    /// </summary>
    void skipStop()
    {
        skip = false;
        scaleTo(optionButton,resultScaleX:1f,resultScaleY:1f,duration:0f);
    }

    public void autoButton()
    {
        StartCoroutine(autoSetup());
    }

    /// <summary>
    /// Each round waits one frame, then until typing ends, then until the voice stops, then one
    /// more second, and presses mainButton if auto is still on.
    /// </summary>
    IEnumerator autoSetup()
    {
        if(optionCount != 0)
        {
            optionRemove();
        }
        auto = true;

        optionButton.GetComponent<CanvasGroup>().alpha = 0f;
        optionButton.transform.localScale = new Vector2(20f,20f);

        while(auto)
        {
            yield return 0;
            while(displayCount > 0)
            {
                yield return 0;
            }

            while(cvPlayer.isPlaying)
            {
                yield return 0;
            }

            yield return new WaitForSeconds(1f);
            if(auto)
            {
                mainButton();
            }
        }
    }

    /// <summary>
    /// Ends auto mode; the loop notices at its next check, and the option button is scaled back to
    /// 1.
    /// </summary>
    void autoStop()
    {
        auto = false;
        scaleTo(optionButton,resultScaleX:1f,resultScaleY:1f,duration:0f);
    }
    /// <summary>
    /// 動き関数
    /// </summary>
    void action(string actionName = "none")
    {
        // The default runs the line's actions from secondArray; any other string is a
        // '#'-separated action list from a text segment.
        if(actionName == "none")
        {
            StartCoroutine(actionCoroutine());
        }
        else
        {
            StartCoroutine(actionCoroutineTextStop(actionName));
        }
    }

    /// <summary>
    /// Resets startTime, then starts one action per frame from field 5 on. An action containing
    /// '&gt;' is a sequence run by actionSequence; any other goes straight to actionSetup.
    /// </summary>
    IEnumerator actionCoroutine()
    {
        if(secondArray.Length >= 6)
        {
            startTime = Time.time;
            int actionCount = 5;

            while(actionCount < secondArray.Length)
            {
                int check = secondArray[actionCount].IndexOf(">");

                if(check == -1)
                {
                    actionSetup(secondArray[actionCount]);
                }
                //>入ってたら
                else
                {
                    StartCoroutine(actionSequence(secondArray[actionCount]));
                }
                actionCount++;
                yield return 0;
            }
        }
    }

    /// <summary>
    /// The same for a segment's actions: pyon:1#zun:2 becomes pyon:1, zun:2 and a trailing empty
    /// entry that does nothing.
    /// </summary>
    IEnumerator actionCoroutineTextStop(string actionName)
    {
        startTime = Time.time;

        string[] actionArray = (actionName + "#").Split('#');
        int actionCount = 0;

        while(actionCount < actionArray.Length)
        {
            int check = actionArray[actionCount].IndexOf(">");

            if(check == -1)
            {
                actionSetup(actionArray[actionCount]);
            }
            //>入ってたら
            else
            {
                StartCoroutine(actionSequence(actionArray[actionCount]));
            }
            actionCount++;
            yield return 0;
        }
    }

    /// <summary>
    /// Runs a&gt;b&gt;c one step at a time, waiting each step's returnActionDuration (one frame
    /// under skip), so pyon:1&gt;wait:0.5&gt;zun:2 takes 0.4 + 0.5 + 1 seconds. The index of the
    /// running step is kept in sequenceCheckArray as name|index so save() can store it.
    /// </summary>
    IEnumerator actionSequence(string ActionName)
    {
        int count = 0;

        bool load = false;
        int loadCount = 0;

        string actionName = string.Empty;

        // A saved form name|n resumes at step n; that step's duration is still waited.
        int loadCheck = ActionName.IndexOf("|");
        if(loadCheck == -1)
        {
            actionName = ActionName;
        }
        else
        {
            load = true;

            string[] loadArray = ActionName.Split('|');
            actionName = loadArray[0];
            count = int.Parse(loadArray[1]);
            loadCount = count;
        }

        // A new sequence first registers name|-1, and each step replaces that entry with the index
        // about to run.
        arrayAddString("sequenceCheckArray",actionName + "|" + (count-1));

        string[] actionArray = actionName.Split('>');

        while(count < actionArray.Length)
        {
            // If the name is gone from sequenceCheckArray, as after load() clears it, the sequence
            // stops.
            if(!arrayCheckSequence(actionName))
            {
                break;
            }
            arrayRemoveSequence(actionName + "|" + (count-1));
            arrayAddString("sequenceCheckArray",actionName + "|" + count);
            //ロードした時の最初の関数はスキップ
            if(!load || count != loadCount)
            {
                actionSetup(actionArray[count]);
            }

            if(skip)
            {
                yield return 0;
            }
            else
            {
                yield return new WaitForSeconds(returnActionDuration(actionArray[count]));
            }
            count++;
        }
    }

    //------------------------------------------------------------------------------------------------------------------

    void next()
    {
        // Lets an action line press the main button itself.
        mainButton();
    }

    /// <summary>
    /// Starts a timed wait; see waitSetup.
    /// </summary>
    void wait(float duration, bool touchEnabled = false)
    {
        StartCoroutine(waitSetup(Duration:duration,touchEnabled:touchEnabled));
    }

    /// <summary>
    /// For duration seconds (skipDuration under skip), sets backCount to 1 every frame unless
    /// touchEnabled, so the player cannot advance. Afterwards backCount is set to 0 in both cases.
    /// A duration of 0 does nothing.
    /// </summary>
    IEnumerator waitSetup(float Duration, bool touchEnabled)
    {
        float waitStartTime = Time.time;
        float duration = !skip ? Duration : skipDuration;

        if(duration != 0)
        {
            while(Time.time - waitStartTime <= duration)
            {
                if(!touchEnabled)
                {
                    backCount = 1;
                }
                yield return 0;
            }
            backCount = 0;
        }
    }
    //------------------------------------------------------------------------------------------------------------------

    void fade(GameObject obj, float startAlpha, float resultAlpha, float duration, bool touchEnabled = false, bool destroy = false)
    {
        // Starts a fade coroutine; see fadeSetup.
        StartCoroutine(fadeSetup(obj,startAlpha,resultAlpha,Duration:duration,touchEnabled:touchEnabled,destroy));
    }

    /// <summary>
    /// Eases the CanvasGroup alpha of obj from startAlpha to resultAlpha over Duration
    /// (skipDuration under skip), adding a CanvasGroup if there is none. A null or destroyed obj
    /// does nothing.
    /// </summary>
    IEnumerator fadeSetup(GameObject obj, float startAlpha, float resultAlpha, float Duration, bool touchEnabled,bool destroy)
    {
        if(obj)//このオブジェクトが重複してるor消されてる⇒エラー
        {
            //attribute変数
            float fadeStartTime = Time.time;
            float moveAlpha = resultAlpha - startAlpha;
            float duration = !skip ? Duration : skipDuration;

            //touchEnableStorage役
            if(touchEnabled)
            {
                // A touch-enabled fade registers fade:name:start:result:duration:true and stops
                // once that entry is removed; it leaves backCount alone, so input stays open. A
                // normal fade sets backCount to 1 every frame and clears it at the end.
                string storageName = "fade" + ":" + obj.name + ":" + startAlpha + ":" + resultAlpha + ":" + duration + ":" + "true";
                arrayAddString("touchEnabledCheckArray",storageName);
            }

            string objName = obj.name;

            if(obj.GetComponent<CanvasGroup>() == null)
            {
                obj.AddComponent<CanvasGroup>();
            }

            if(duration != 0)
            {
                while(Time.time - fadeStartTime <= duration)
                {
                    if(touchEnabled)
                    {
                        if(!arrayCheckString(touchEnabledCheckArray,"fade",objName))
                        {
                            break;
                        }
                    }
                    else
                    {
                        backCount = 1;
                    }

                    obj.GetComponent<CanvasGroup>().alpha = startAlpha + moveAlpha * nomalAnimationCurve.Evaluate((Time.time - fadeStartTime)/duration);
                    yield return 0;
                }
            }

            // Only a normal fade snaps to resultAlpha at the end; a touch-enabled one keeps its
            // last eased value and removes its entry.
            if(touchEnabled)
            {
                touchEnabledStop("fade",objName);
            }
            else
            {
                obj.GetComponent<CanvasGroup>().alpha = resultAlpha;
                backCount = 0;
            }

            // destroy removes obj after the fade, as remove() and the letterbox use it.
            if(destroy)
            {
                Destroy(obj);
            }
        }
    }

    /// <summary>
    /// Starts a move coroutine; moveByMask and maskName let a mask move control the children's
    /// moves.
    /// </summary>
    void moveTo(GameObject obj, float resultPositionX, float resultPositionY, float duration,bool touchEnabled = false,bool moveByMask = false,string maskName = "none")
    {
        StartCoroutine(moveToSetup(obj,resultPositionX,resultPositionY,Duration:duration,touchEnabled:touchEnabled,moveByMask,maskName));
    }

    /// <summary>
    /// Eases localPosition from where obj is now to the result. Touch-enabled moves register
    /// moveTo:name:x:y:duration:true; moves started by moveByMask stop when the mask's moveByMask
    /// entry is gone; all other moves block input.
    /// </summary>
    IEnumerator moveToSetup(GameObject obj, float resultPositionX, float resultPositionY, float Duration, bool touchEnabled, bool moveByMask, string maskName)
    {
        if(obj)
        {
            //attribute変数
            float moveToStartTime = Time.time;
            float initPositionX = obj.transform.localPosition.x;
            float initPositionY = obj.transform.localPosition.y;
            float movePositionX = resultPositionX - initPositionX;
            float movePositionY = resultPositionY - initPositionY;

            Vector2 position = obj.transform.localPosition;
            float duration = !skip ? Duration : skipDuration;


            //touchEnableStorage役
            if(touchEnabled)//touchEnabled = true の時にstorageに格納する
            {
                string storageName = "moveTo" + ":" + obj.name + ":" + resultPositionX + ":" + resultPositionY + ":" + duration + ":" + "true";

                arrayAddString("touchEnabledCheckArray",storageName);
            }

            string objName = obj.name;

            if(duration != 0)
            {
                while(Time.time - moveToStartTime <= duration)
                {
                    if(touchEnabled && !moveByMask)
                    {
                        //ここがfalseになったらBreak
                        if(!arrayCheckString(touchEnabledCheckArray,"moveTo",objName))
                        {
                            break;
                        }
                    }
                    else if(moveByMask)
                    {
                        if(!arrayCheckString(touchEnabledCheckArray,"moveByMask",maskName))
                        {
                            break;
                        }
                    }
                    else
                    {
                        backCount = 1;
                    }

                    //移動に所用時間を乗算して制御し、イージングを適用
                    position.x = initPositionX + movePositionX * nomalAnimationCurve.Evaluate((Time.time - moveToStartTime)/duration);
                    position.y = initPositionY + movePositionY * nomalAnimationCurve.Evaluate((Time.time - moveToStartTime)/duration);

                    obj.transform.localPosition = position;

                    yield return 0;
                }
            }

            // A move that is not touch-enabled, including mask-driven ones, snaps to the result
            // and clears backCount at the end.
            if(touchEnabled)
            {
                touchEnabledStop("moveTo",objName);
            }
            else
            {
                position.x = resultPositionX;
                position.y = resultPositionY;
                obj.transform.localPosition = position;
                backCount = 0;
            }
        }
    }

    /// <summary>
    /// Starts a scale coroutine.
    /// </summary>
    void scaleTo(GameObject obj, float resultScaleX, float resultScaleY, float duration,bool touchEnabled = false)
    {
        StartCoroutine(scaleToSetup(obj,resultScaleX,resultScaleY,Duration:duration,touchEnabled:touchEnabled));
    }

    /// <summary>
    /// Eases localScale x and y toward the result, with z fixed at 1. Unlike fade and moveTo, it
    /// always snaps to the result at the end, even after a touch-enabled stop.
    /// </summary>
    IEnumerator scaleToSetup(GameObject obj, float resultScaleX, float resultScaleY, float Duration, bool touchEnabled)
    {
        if(obj)
        {
            //attribute変数
            float scaleToStartTime = Time.time;
            Vector3 initScale = obj.transform.localScale;
            Vector3 resultScale = new Vector3(resultScaleX,resultScaleY,1f);
            Vector3 moveScale = resultScale - initScale;
            float duration = !skip ? Duration : skipDuration;

            //touchEnableStorage役
            if(touchEnabled)
            {
                string storageName = "scaleTo" + ":" + obj.name + ":" + resultScaleX + ":" + resultScaleY + ":" + duration + ":" + "true";

                arrayAddString("touchEnabledCheckArray",storageName);
            }

            string objName = obj.name;
            if(duration != 0)
            {
                while(Time.time - scaleToStartTime <= duration)
                {
                    if(touchEnabled)
                    {
                        //ここがfalseになったらBreak
                        if(!arrayCheckString(touchEnabledCheckArray,"scaleTo",objName))
                        {
                            break;
                        }
                    }
                    else
                    {
                        backCount = 1;
                    }

                    obj.transform.localScale = initScale + moveScale * nomalAnimationCurve.Evaluate((Time.time - scaleToStartTime)/duration);

                    yield return 0;
                }
            }
            if(touchEnabled)
            {
                touchEnabledStop("scaleTo",obj.name);
            }

            obj.transform.localScale = resultScale;
            backCount = 0;
        }
    }

    /// <summary>
    /// Starts a rotation coroutine toward an absolute z angle.
    /// </summary>
    void rotateTo(GameObject obj, float resultRotate, float duration,bool touchEnabled)
    {
        StartCoroutine(rotateToSetup(obj,resultRotate,Duration:duration,touchEnabled:touchEnabled));
    }

    /// <summary>
    /// Eases the z angle from the current world eulerAngles.z to resultRotate by plain subtraction,
    /// then snaps to resultRotate; going from 30 to 90 turns 60 degrees.
    /// </summary>
    IEnumerator rotateToSetup(GameObject obj, float resultRotate, float Duration, bool touchEnabled)
    {
        if(obj)
        {
            //attribute変数
            float rotateToStartTime = Time.time;
            float initRotate = obj.transform.eulerAngles.z;
            float moveRotate = resultRotate - initRotate;
            float duration = !skip ? Duration : skipDuration;


            //touchEnableStorage役
            if(touchEnabled)
            {
                string storageName = "rotateTo" + ":" + obj.name + ":" + resultRotate + ":" + duration + ":" + "true";
                arrayAddString("touchEnabledCheckArray",storageName);
            }

            string objName = obj.name;
            if(duration != 0)//複数呼ばれても大丈夫であるように
            {
                while(Time.time - rotateToStartTime <= duration)
                {
                    if(touchEnabled)
                    {
                        //ここがfalseになったらBreak
                        if(!arrayCheckString(touchEnabledCheckArray,"rotateTo",objName))
                        {
                            break;
                        }
                    }
                    else
                    {
                        backCount = 1;
                    }

                    float rotate = initRotate + moveRotate * nomalAnimationCurve.Evaluate((Time.time - rotateToStartTime)/duration);

                    //transform.rotationを使う時はVector2だと回転しない
                    obj.transform.rotation = Quaternion.Euler(0,0,rotate);

                    yield return 0;
                }
            }
            if(touchEnabled)
            {
                touchEnabledStop("rotateTo",objName);
            }

            obj.transform.rotation =  Quaternion.Euler(0,0,resultRotate);
            backCount = 0;
        }
    }

    /// <summary>
    /// Starts a rotation coroutine by a relative angle.
    /// </summary>
    void rotateBy(GameObject obj, float moveRotate, float duration,bool touchEnabled)
    {
        StartCoroutine(rotateBySetup(obj,moveRotate,Duration:duration,touchEnabled:touchEnabled));
    }

    /// <summary>
    /// Turns by moveRotate from the current angle and ends exactly at start + moveRotate; for
    /// example, 350 turned by 20 ends at 370, the same orientation as 10.
    /// </summary>
    IEnumerator rotateBySetup(GameObject obj, float moveRotate, float Duration, bool touchEnabled)
    {
        if(obj)
        {
            //attribute変数
            float rotateByStartTime = Time.time;
            float initRotate = obj.transform.eulerAngles.z;
            float duration = !skip ? Duration : skipDuration;


            //touchEnableStorage役
            if(touchEnabled)
            {
                string storageName = "rotateBy" + ":" + obj.name + ":" + moveRotate + ":" + duration + ":" + "true";

                arrayAddString("touchEnabledCheckArray",storageName);
            }

            string objName = obj.name;
            if(duration != 0)
            {
                while(Time.time - rotateByStartTime <= duration)
                {
                    if(touchEnabled)
                    {
                        //ここがfalseになったらBreak
                        if(!arrayCheckString(touchEnabledCheckArray,"rotateBy",objName))
                        {
                            break;
                        }
                    }
                    else
                    {
                        backCount = 1;
                    }

                    float rotate = initRotate + moveRotate * nomalAnimationCurve.Evaluate((Time.time - rotateByStartTime)/duration);

                    //transform.rotationを使う時はVector2だと回転しない
                    obj.transform.rotation = Quaternion.Euler(0,0,rotate);

                    yield return 0;
                }
            }
            if(touchEnabled)
            {
                touchEnabledStop("rotateBy",objName);
            }

            float resultRotate = initRotate + moveRotate;
            obj.transform.rotation = Quaternion.Euler(0,0,resultRotate);
            backCount = 0;
        }
    }

    /// <summary>
    /// Removes every touch-enabled entry for this verb and object name, which makes the matching
    /// tween stop on its next frame.
    /// </summary>
    void touchEnabledStop(string actionName,string name)
    {
        arrayRemoveString("touchEnabledCheckArray",actionName,name);
    }

    /// <summary>
    /// Creates an Image named addImage¥&lt;name&gt; (name defaults to imageName) from
    /// AddImage/&lt;imageName&gt;. positionZ foremost puts it last on the canvas, front puts it
    /// under imageField and back under imageFieldBack, each with its own tag that save() and the
    /// transitions search for; any other value leaves it without parent or tag.
    /// </summary>
    void addImage(string imageName, float width, float hight, float positionX, float positionY, string positionZ, float alpha, string name = "none")
    {
        string imageNameData = name != "none" ? name : imageName;
        RectTransform rect = new GameObject("addImage¥" + imageNameData).AddComponent<RectTransform>();

        if(positionZ == "foremost")
        {
            rect.SetParent(canvasRect);
            rect.transform.SetAsLastSibling();
            rect.transform.tag = "AddImageForemost";
        }
        else if(positionZ == "front")
        {
            rect.SetParent(imageField);
            rect.transform.tag = "AddImageFront";
        }
        else if(positionZ == "back")
        {
            rect.SetParent(imageFieldBack);
            rect.transform.tag = "AddImageBack";
        }

        rect.sizeDelta = new Vector2(width,hight);
        rect.localScale = new Vector2(1,1);
        rect.localPosition = new Vector2(positionX,positionY);

        rect.gameObject.AddComponent<CanvasGroup>().alpha = alpha;

        rect.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("AddImage/" + imageName);
        rect.gameObject.GetComponent<Image>().preserveAspect = true;
    }

    /// <summary>
    /// Finds an added image or mask by its short name through the addImage¥ prefix every added
    /// object carries. GameObject.Find returns a single match, so names need to be unique.
    /// </summary>
    GameObject findAddGameObject(string name)
    {
        return GameObject.Find("addImage¥" + name);
    }

    /// <summary>
    /// With duration 0 the added object is destroyed at once. Otherwise it fades from its current
    /// alpha to 0 with input blocked and is destroyed at the end.
    /// </summary>
    void remove(string imageName, float Duration)
    {
        float duration = !skip ? Duration : skipDuration;

        if(duration == 0)
        {
            Destroy(findAddGameObject(imageName));
        }
        else
        {
            GameObject obj = findAddGameObject(imageName);
            float alpha = obj.GetComponent<CanvasGroup>().alpha;

            fade(obj,startAlpha:alpha,resultAlpha:0,duration:duration,touchEnabled:false,destroy:true);
        }
    }

    /// <summary>
    /// Starts a frame animation; see animeSetup.
    /// </summary>
    void anime(string objType, GameObject obj, string imageName, float timeFrame, bool loop = false, float duration = 0)
    {
        StartCoroutine(animeSetup(objType,obj,imageName,timeFrame,loop,duration));
    }

    /// <summary>
    /// Swaps the Image sprite through '^'-separated frames every timeFrame seconds. The run length
    /// is duration, or one pass (timeFrame × frames) when duration is 0, and the number of swaps is
    /// floor(length / timeFrame). Frames a^b^c^d at 0.5 with loop and duration 3 show a, b, c, d,
    /// a, b. The entry animation:name:frames:timeFrame:loop:duration is registered for save() and
    /// for stopping.
    /// </summary>
    IEnumerator animeSetup(string objType, GameObject obj,string imageName, float timeFrame, bool loop, float duration)
    {
        if(obj)
        {
            string Loop = loop == false ? "false" : "true";

            string animationName = "animation" + ":" + obj.name + ":" + imageName + ":" + timeFrame + ":" + Loop + ":" + duration;
            arrayAddString("animationCheckArray",animationName);

            Image image = obj.GetComponent<Image>();

            //fileName再生成
            string fileName = string.Empty;
            // objType picks the resource folder: back, tachie or other.
            if(objType == "back")
            {
                fileName = "Back/";
            }
            else if(objType == "tachie")
            {
                fileName = "Tachie/";
            }
            else if(objType == "other")
            {
                fileName = "AddImage/";
            }

            //fileNameを配列に代入して区別
            string[] imageArray = imageName.Split('^');

            //duration = 0だった場合は通常通り1セットの間だけ
            float animationDuration = duration != 0 ? duration : timeFrame * imageArray.Length;

            int stopCount = Mathf.FloorToInt(animationDuration/timeFrame);

            string objName = obj.name;

            int animationCount = 0;
            int loopCount = 0;

            while(loopCount < stopCount)
            {
                // The first frame appears only after one timeFrame, because the wait comes before
                // each swap.
                yield return new WaitForSeconds(timeFrame);

                // Skip ends the animation at once and leaves the current sprite in place.
                if(skip)
                {
                    break;
                }

                if(arrayCheckString(animationCheckArray,"animation",objName))
                {
                    image.sprite = Resources.Load<Sprite>(fileName + imageArray[animationCount]);

                    animationCount++;
                    loopCount++;

                    if(loop == true && animationCount == imageArray.Length)
                    {
                        animationCount = 0;
                    }
                }
                else
                {
                    break;
                }
            }

            // The entry is removed however the loop ended.
            arrayRemoveString("animationCheckArray","animation",objName);
        }
    }

    /// <summary>
    /// Removes the animation entry so the coroutine stops at its next tick. With end, it also sets
    /// the final sprite from the folder chosen by objType.
    /// </summary>
    void animationStopEnd(GameObject obj, bool end = false, string imageName = "", string objType = "")
    {
        arrayRemoveString("animationCheckArray","animation",obj.name);

        if(end == true)
        {

            string fileName = string.Empty;
            if(objType == "back")
            {
                fileName = "Back/";
            }
            else if(objType == "tachie")
            {
                fileName = "Tachie/";
            }
            else if(objType == "other")
            {
                fileName = "AddImage/";
            }

            Image image = obj.GetComponent<Image>();
            image.sprite = Resources.Load<Sprite>(fileName + imageName);
        }
    }

    /// <summary>
    /// Instantiates the Mask prefab as addImage¥&lt;name&gt; (default mask) and places it by
    /// positionZ like addImage. It is tagged AddMask and given the layer of the same name, which
    /// addMaskData reads back.
    /// </summary>
    void addMask(float width, float hight, float positionX, float positionY, string positionZ, float alpha, string name = "none")
    {
        string imageNameData = name != "none" ? name : "mask";

        GameObject maskInstance = Instantiate(Mask);
        maskInstance.name = "addImage¥" + imageNameData;
        RectTransform rect = maskInstance.GetComponent<RectTransform>();

        if(positionZ == "foremost")
        {
            rect.SetParent(canvasRect);
            rect.transform.SetAsLastSibling();
            rect.transform.tag = "AddMask";
            rect.gameObject.layer = LayerMask.NameToLayer("foremost");
        }
        else if(positionZ == "front")
        {
            rect.SetParent(imageField);
            rect.transform.tag = "AddMask";
            rect.gameObject.layer = LayerMask.NameToLayer("front");
        }
        else if(positionZ == "back")
        {
            rect.SetParent(imageFieldBack);
            rect.transform.tag = "AddMask";
            rect.gameObject.layer = LayerMask.NameToLayer("back");
        }

        rect.sizeDelta = new Vector2(width,hight);
        rect.localScale = new Vector2(1,1);
        rect.localPosition = new Vector2(positionX,positionY);

        rect.gameObject.AddComponent<CanvasGroup>().alpha = alpha;
    }

    /// <summary>
    /// Adds an image inside an existing mask, loaded from &lt;fileName&gt;/&lt;imageName&gt; and
    /// put on the layer named by fileName; if no such mask exists, nothing happens. The
    /// AddMaskChild tag keeps it out of the added-image lists, so it is saved and destroyed
    /// together with its mask.
    /// </summary>
    void addMaskChild(string maskName, string fileName, string imageName, float width, float hight, float positionX, float positionY, string name = "none")
    {
        //addMaskChild:foremost:BabbleImage:0_15:1920:1080:0:0

        GameObject mask = findAddGameObject(maskName);
        if(mask)
        {
            RectTransform maskRect = mask.GetComponent<RectTransform>();

            string imageNameData = name != "none" ? name : imageName;
            RectTransform rect = new GameObject("addImage¥" + imageNameData).AddComponent<RectTransform>();

            if(fileName == "AddImage")
            {
                rect.gameObject.layer = LayerMask.NameToLayer("AddImage");
            }
            else if(fileName == "Tachie")
            {
                rect.gameObject.layer = LayerMask.NameToLayer("Tachie");
            }
            else if(fileName == "Back")
            {
                rect.gameObject.layer = LayerMask.NameToLayer("Back");
            }

            rect.SetParent(maskRect);
            rect.transform.tag = "AddMaskChild";

            rect.sizeDelta = new Vector2(width,hight);
            rect.localScale = new Vector2(1,1);
            rect.localPosition = new Vector3(positionX,positionY);

            rect.gameObject.AddComponent<CanvasGroup>();
            rect.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>(fileName + "/" + imageName);
            rect.gameObject.GetComponent<Image>().preserveAspect = true;
        }
    }

    /// <summary>
    /// Starts a mask move; see moveByMaskSetup.
    /// </summary>
    void moveByMask(GameObject mask, float movePositionX, float movePositionY, float duration, bool maskOnly, bool touchEnabled = false)
    {
        StartCoroutine(moveByMaskSetup(mask,movePositionX,movePositionY,Duration:duration,maskOnly:maskOnly,touchEnabled:touchEnabled));
    }

    /// <summary>
    /// Moves a mask by an offset. With maskOnly each child moves by the opposite offset, so the
    /// pictures stay in place while the window over them shifts: moving by 100, 0 sends the mask to
    /// +100 and each child to -100 locally. It then holds input for the duration, or waits on its
    /// touch-enabled entry instead.
    /// </summary>
    IEnumerator moveByMaskSetup(GameObject mask, float movePositionX, float movePositionY, float Duration, bool maskOnly, bool touchEnabled)
    {
        if(mask)
        {
            // Only objects tagged AddMask are moved.
            if(mask.transform.tag == "AddMask")
            {
                //attribute変数
                float moveByMaskStartTime = Time.time;

                float duration = !skip ? Duration : skipDuration;

                //touchEnableStorage役
                if(touchEnabled)
                {
                    string storageName = "moveByMask" + ":" + mask.name + ":" + movePositionX + ":" + movePositionY + ":" + duration + ":" + "true";

                    arrayAddString("touchEnabledCheckArray",storageName);
                }

                if(maskOnly)
                {
                    foreach(Transform child in mask.transform)
                    {
                        Vector2 position = child.transform.localPosition;
                        moveTo(child.gameObject,position.x - movePositionX, position.y - movePositionY, duration:duration, moveByMask:true, maskName:mask.name);
                    }

                    Vector2 maskPosition = mask.transform.localPosition;
                    moveTo(mask,maskPosition.x + movePositionX, maskPosition.y + movePositionY, duration:duration, moveByMask:true, maskName:mask.name);
                }
                else
                {
                    Vector2 maskPosition = mask.transform.localPosition;
                    moveTo(mask,maskPosition.x + movePositionX, maskPosition.y + movePositionY, duration:duration, moveByMask:true, maskName:mask.name);
                }

                string maskName = mask.name;
                while(Time.time - moveByMaskStartTime <= duration)
                {
                    if(touchEnabled)
                    {
                        //ここがfalseになったらBreak
                        if(!arrayCheckString(touchEnabledCheckArray,"moveByMask",maskName))
                        {
                            break;
                        }
                    }
                    else
                    {
                        backCount = 1;
                    }
                    yield return 0;
                }

                backCount = 0;
                if(touchEnabled)
                {
                    touchEnabledStop("moveByMask",maskName);
                }
            }
        }
    }

    /// <summary>
    /// Starts a mask resize.
    /// </summary>
    void scaleToMask(GameObject mask, float resultWidth, float resultHight, float duration,bool touchEnabled = false)
    {
        StartCoroutine(scaleToMaskSetup(mask,resultWidth,resultHight,Duration:duration,touchEnabled:touchEnabled));
    }

    /// <summary>
    /// Eases the mask's sizeDelta, its width and height, rather than its scale, so the visible
    /// window itself grows or shrinks.
    /// </summary>
    IEnumerator scaleToMaskSetup(GameObject mask, float resultWidth, float resultHight, float Duration, bool touchEnabled)
    {
        if(mask)
        {
            if(mask.transform.tag == "AddMask")
            {

                //attribute変数
                float scaleToMaskStartTime = Time.time;

                float duration = !skip ? Duration : skipDuration;

                RectTransform maskRect = mask.GetComponent<RectTransform>();

                Vector2 initScale = maskRect.sizeDelta;
                Vector2 resultScale = new Vector2(resultWidth,resultHight);
                Vector2 moveScale = resultScale - initScale;

                //touchEnableStorage役
                if(touchEnabled)
                {
                    string storageName = "scaleToMask" + ":" + mask.name + ":" + resultWidth + ":" + resultHight + ":" + duration + ":" + "true";

                    arrayAddString("touchEnabledCheckArray",storageName);
                }

                string maskName = mask.name;
                if(duration != 0)
                {
                    while(Time.time - scaleToMaskStartTime <= duration)
                    {
                        if(touchEnabled)
                        {
                            //ここがfalseになったらBreak
                            if(!arrayCheckString(touchEnabledCheckArray,"scaleToMask",maskName))
                            {
                                break;
                            }
                        }
                        else
                        {
                            backCount = 1;
                        }

                        maskRect.sizeDelta = initScale + moveScale * nomalAnimationCurve.Evaluate((Time.time - scaleToMaskStartTime)/duration);

                        yield return 0;
                    }
                }
                if(touchEnabled)
                {
                    touchEnabledStop("scaleToMask",maskName);
                }

                maskRect.sizeDelta = resultScale;
                backCount = 0;

            }
        }
    }

    //------------------------------------------------------------------------------------------------------------------

    void arrayAddString(string arrayName, string addString)
    {
        // Appends an entry to one of the three registries by rejoining the non-empty entries with
        // '/' and splitting again, so the array always starts with an empty entry: null plus
        // fade:a gives ['', 'fade:a']. Entries must not contain '/'.
        string data = string.Empty;
        if(arrayName == "animationCheckArray")
        {
            if(animationCheckArray != null)
            {
                foreach(string entry in animationCheckArray)
                {
                    if(entry != string.Empty)
                    {
                        data += "/" + entry;
                    }
                }
            }

            animationCheckArray = (data + "/" + addString).Split('/');
        }
        else if(arrayName == "touchEnabledCheckArray")
        {
            if(touchEnabledCheckArray != null)
            {
                foreach(string entry in touchEnabledCheckArray)
                {
                    if(entry != string.Empty)
                    {
                        data += "/" + entry;
                    }
                }
            }

            touchEnabledCheckArray = (data + "/" + addString).Split('/');
        }
        else if(arrayName == "sequenceCheckArray")
        {
            if(sequenceCheckArray != null)
            {
                foreach(string entry in sequenceCheckArray)
                {
                    if(entry != string.Empty)
                    {
                        data += "/" + entry;
                    }
                }
            }

            sequenceCheckArray = (data + "/" + addString).Split('/');
        }
    }

    /// <summary>
    /// Rebuilds the named registry without every entry whose first two ':' fields equal actionName
    /// and removeString, so duplicates are removed too. Empty entries are dropped, and the result
    /// again starts with an empty one.
    /// </summary>
    void arrayRemoveString(string arrayName, string actionName, string removeString)
    {
        int i = 0;
        string data = string.Empty;

        if(arrayName == "animationCheckArray")
        {
            //ここでデータの更新を行う
            for(;i < animationCheckArray.Length;i++)
            {
                if(animationCheckArray[i] != string.Empty)
                {
                    string[] split = animationCheckArray[i].Split(':');
                    if(!(split[0] == actionName && split[1] == removeString))//もし名前が違ったら(indexOfしていないのはactionNameの保証がないため)
                    {
                        data += "/" + animationCheckArray[i];
                    }
                }
            }
            animationCheckArray = data.Split('/');
        }
        else if(arrayName == "touchEnabledCheckArray")
        {
            //ここでデータの更新を行う
            for(;i < touchEnabledCheckArray.Length;i++)
            {
                if(touchEnabledCheckArray[i] != string.Empty)
                {
                    string[] split = touchEnabledCheckArray[i].Split(':');
                    if(!(split[0] == actionName && split[1] == removeString))//もし名前が違ったら(indexOfしていないのはactionNameの保証がないため)
                    {
                        data += "/" + touchEnabledCheckArray[i];
                    }
                }
            }
            touchEnabledCheckArray = data.Split('/');
        }
    }

    /// <summary>
    /// True when any entry's first two ':' fields equal checkAction and checkString; a null array
    /// gives false.
    /// </summary>
    bool arrayCheckString(string[] stringArray, string checkAction, string checkString)
    {
        bool found = false;

        if(stringArray != null)
        {
            foreach(string entry in stringArray)
            {
                if(entry != string.Empty)
                {
                    string[] split = entry.Split(':');
                    if(split[0] == checkAction && split[1] == checkString)
                    {
                        found = true;
                    }
                }
            }
        }

        return found;
    }

    /// <summary>
    /// Drops sequence entries that equal sequenceName exactly.
    /// </summary>
    void arrayRemoveSequence(string sequenceName)
    {
        int i = 0;
        string data = string.Empty;

        if(sequenceCheckArray != null)
        {
            for (;i < sequenceCheckArray.Length; i++)
            {
                if(sequenceCheckArray[i] != string.Empty)
                {
                    if(sequenceCheckArray[i] != sequenceName)
                    {
                        data += "/" + sequenceCheckArray[i];
                    }
                }
            }
            sequenceCheckArray = data.Split('/');
        }
    }

    /// <summary>
    /// Substring match. Any non-empty entry that contains the name makes the result true.
    /// </summary>
    bool arrayCheckSequence(string sequenceName)
    {
        bool found = false;

        if(sequenceCheckArray != null)
        {
            foreach(string entry in sequenceCheckArray)
            {
                if(entry != string.Empty)
                {
                    int check = entry.IndexOf(sequenceName);
                    found = (check == -1) ? found : true ;
                }
            }
        }
        return found;
    }

    //------------------------------------------------------------------------------------------------------------------

    void actionSetup(string actionName)
    {
        // Parses verb:args and runs the action. A verb without ':' leaves actionNekko2 and
        // actionArray holding the previous action's values.
        int check = actionName.IndexOf(":");

        if(check == -1)//なかったら一つの文で終わている
        {
            actionNekko = actionName;
        }
        else
        {
            actionArray = actionName.Split(':');//配列にする

            actionNekko = actionArray[0];
            actionNekko2 = actionArray[1];
        }

        switch (actionNekko)
        {
            // Each digit is a 1-based portrait slot, so pyon:13 bounces slots 1 and 3.
            case "pyon":
            char pyonNumber;
            string pyonNumbers = actionNekko2;
            for (int i = 0; i < pyonNumbers.Length; i++)
            {
                pyonNumber = pyonNumbers[i];
                StartCoroutine(pyon(int.Parse(pyonNumber.ToString()) - 1));
            }
            break;

            case "buruburu":
            char buruburuNumber;
            string buruburuNumbers = actionNekko2;
            for (int i = 0; i < buruburuNumbers.Length; i++)
            {
                buruburuNumber = buruburuNumbers[i];
                StartCoroutine(buruburu(int.Parse(buruburuNumber.ToString()) - 1));
            }
            break;

            // uwa, otto and gyu take two digits: the slot that moves first, then the other slot.
            case "uwa":
            if(positionTransitLoadCheck)
            {
                positionTransitLoadCheck = false;
            }
            else
            {
                StartCoroutine(uwa(actionNekko2));
            }
            break;

            case "otto":
            if(positionTransitLoadCheck)
            {
                positionTransitLoadCheck = false;
            }
            else
            {
                StartCoroutine(otto(actionNekko2));
            }
            break;

            case "gyu":
            if(positionTransitLoadCheck)
            {
                positionTransitLoadCheck = false;
            }
            else
            {
                StartCoroutine(gyu(actionNekko2));
            }
            break;

            case "zun":
            char zunNumber;
            string zunNumbers = actionNekko2;
            for (int i = 0; i < zunNumbers.Length; i++)
            {
                zunNumber = zunNumbers[i];
                StartCoroutine(zun(int.Parse(zunNumber.ToString()) - 1));
            }
            break;

            case "sa":
            char saNumber;
            string saNumbers = actionNekko2;
            for (int i = 0; i < saNumbers.Length; i++)
            {
                saNumber = saNumbers[i];
                StartCoroutine(sa(int.Parse(saNumber.ToString()) - 1));
            }
            break;

            case "oogura":
            StartCoroutine(oogura());
            break;

            case "kogura":
            StartCoroutine(kogura());
            break;

            case "kura":
            StartCoroutine(kura());
            break;

            case "rainS":
            if(wetherStopCheck)
            {
                wetherStopCheck = false;
            }
            else
            {
                rainS();
            }
            break;

            case "rainM":
            if(wetherStopCheck)
            {
                wetherStopCheck = false;
            }
            else
            {
                rainM();
            }
            break;

            case "rainL":
            if(wetherStopCheck)
            {
                wetherStopCheck = false;
            }
            else
            {
                rainL();
            }
            break;

            case "snow":
            if(wetherStopCheck)
            {
                wetherStopCheck = false;
            }
            else
            {
                snow();
            }
            break;

            case "slide":
            StartCoroutine(slide(actionNekko2));
            break;

            case "letterbox":
            if(letterBoxCheck)
            {
                letterBoxCheck = false;
            }
            else
            {
                letterBox();
            }
            break;
        
            // moveTo:target:x:y:seconds[:true]. The target is tachie1–3 or back in either case, or
            // an added object's short name. moveTo:target:stop ends a touch-enabled move.
            case "moveTo":
            GameObject objMoveTo = actionArray[1] == "tachie1" || actionArray[1] == "Tachie1" ? Tachie1.gameObject :
                                    actionArray[1] == "tachie2" || actionArray[1] == "Tachie2" ? Tachie2.gameObject :
                                    actionArray[1] == "tachie3" || actionArray[1] == "Tachie3" ? Tachie3.gameObject :
                                    actionArray[1] == "back" || actionArray[1] == "Back" ? Back :
                                    findAddGameObject(actionArray[1]);
            if(actionArray[2] == "stop")
            {
                touchEnabledStop("moveTo",objMoveTo.name);
            }
            else
            {
                bool touchEnabledCheck = actionArray.Length >= 6 ? actionArray[5] == "true" ? true : false : false ;
                moveTo(objMoveTo, float.Parse(actionArray[2]),float.Parse(actionArray[3]),float.Parse(actionArray[4]),touchEnabled: touchEnabledCheck);
            }
            break;

            case "moveBy"://position moveBy 'back' ^5^-2^false
            GameObject objMoveBy = actionArray[1] == "tachie1" || actionArray[1] == "Tachie1" ? Tachie1.gameObject :
                                    actionArray[1] == "tachie2" || actionArray[1] == "Tachie2" ? Tachie2.gameObject :
                                    actionArray[1] == "tachie3" || actionArray[1] == "Tachie3" ? Tachie3.gameObject :
                                    actionArray[1] == "back" || actionArray[1] == "Back" ? Back :
                                    findAddGameObject(actionArray[1]);
            if(actionArray[2] == "stop")
            {
                touchEnabledStop("moveBy",objMoveBy.name);
            }
            else
            {
                bool touchEnabledCheck = actionArray.Length >= 6 ? actionArray[5] == "true" ? true : false : false ;

                // The destination is the current position plus the offset, fixed when the action
                // starts.
                Vector2 position = objMoveBy.transform.localPosition;
                float resultPositionX = position.x + float.Parse(actionArray[2]);
                float resultPositionY = position.y + float.Parse(actionArray[3]);
                moveTo(objMoveBy,resultPositionX,resultPositionY,
                        float.Parse(actionArray[4]),touchEnabled:touchEnabledCheck);
            }
            break;

            // scaleTo:target:scaleX:scaleY:seconds[:true].
            case "scaleTo":
            GameObject objScaleTo = actionArray[1] == "tachie1" || actionArray[1] == "Tachie1" ? Tachie1.gameObject :
                                    actionArray[1] == "tachie2" || actionArray[1] == "Tachie2" ? Tachie2.gameObject :
                                    actionArray[1] == "tachie3" || actionArray[1] == "Tachie3" ? Tachie3.gameObject :
                                    actionArray[1] == "back" || actionArray[1] == "Back" ? Back :
                                    findAddGameObject(actionArray[1]);

            if(actionArray[2] == "stop")
            {
                touchEnabledStop("scaleTo",objScaleTo.name);
            }
            else
            {
                bool touchEnabledCheck = actionArray.Length >= 6 ? actionArray[5] == "true" ? true : false : false ;
                scaleTo(objScaleTo,float.Parse(actionArray[2]), float.Parse(actionArray[3]), float.Parse(actionArray[4]),touchEnabled: touchEnabledCheck);
            }
            break;

            // fade:target:start|now:result:seconds[:true]; now starts from the current alpha.
            case "fade":
            GameObject objFade = actionArray[1] == "tachie1" || actionArray[1] == "Tachie1" ? Tachie1.gameObject :
                                    actionArray[1] == "tachie2" || actionArray[1] == "Tachie2" ? Tachie2.gameObject :
                                    actionArray[1] == "tachie3" || actionArray[1] == "Tachie3" ? Tachie3.gameObject :
                                    findAddGameObject(actionArray[1]);
                                    //back対象ではない
            if(actionArray[2] == "stop")
            {
                touchEnabledStop("fade",objFade.name);
            }
            else
            {
                if(objFade.GetComponent<CanvasGroup>() == null)
                {
                    objFade.AddComponent<CanvasGroup>();
                }

                float start = actionArray[2] != "now" ? float.Parse(actionArray[2]) : objFade.GetComponent<CanvasGroup>().alpha;
                bool touchEnabledCheck = actionArray.Length >= 6 ? actionArray[5] == "true" ? true : false : false ;
                fade(objFade,startAlpha: start,resultAlpha: float.Parse(actionArray[3]),duration: float.Parse(actionArray[4]),touchEnabled: touchEnabledCheck,destroy:false);
            }

            break;

            // rotateTo and rotateBy take target:angle:seconds[:true].
            case "rotateTo":
            GameObject objRotateTo = actionArray[1] == "tachie1" || actionArray[1] == "Tachie1" ? Tachie1.gameObject :
                                    actionArray[1] == "tachie2" || actionArray[1] == "Tachie2" ? Tachie2.gameObject :
                                    actionArray[1] == "tachie3" || actionArray[1] == "Tachie3" ? Tachie3.gameObject :
                                    actionArray[1] == "back" || actionArray[1] == "Back" ? Back :
                                    findAddGameObject(actionArray[1]);
            if(actionArray[2] == "stop")
            {
                touchEnabledStop("rotateTo",objRotateTo.name);
            }
            else
            {
                bool touchEnabledCheck = actionArray.Length >= 5 ? actionArray[4] == "true" ? true : false : false ;
                rotateTo(objRotateTo, float.Parse(actionArray[2]),float.Parse(actionArray[3]), touchEnabled: touchEnabledCheck);
            }
            break;

            case "rotateBy":
            GameObject objRotateBy = actionArray[1] == "tachie1" || actionArray[1] == "Tachie1" ? Tachie1.gameObject :
                                    actionArray[1] == "tachie2" || actionArray[1] == "Tachie2" ? Tachie2.gameObject :
                                    actionArray[1] == "tachie3" || actionArray[1] == "Tachie3" ? Tachie3.gameObject :
                                    actionArray[1] == "back" || actionArray[1] == "Back" ? Back :
                                    findAddGameObject(actionArray[1]);
            if(actionArray[2] == "stop")
            {
                touchEnabledStop("rotateBy",objRotateBy.name);
            }
            else
            {
                bool touchEnabledCheck = actionArray.Length >= 5 ? actionArray[4] == "true" ? true : false : false ;
                rotateBy(objRotateBy, float.Parse(actionArray[2]), float.Parse(actionArray[3]), touchEnabled: touchEnabledCheck);
            }
            break;

            // addImage:image:width:height:x:y:position:alpha[:name].
            case "addImage":
            if(actionArray.Length > 8)
            {
                addImage(actionNekko2, float.Parse(actionArray[2]),float.Parse(actionArray[3]), float.Parse(actionArray[4]), float.Parse(actionArray[5]), actionArray[6], float.Parse(actionArray[7]),actionArray[8]);
            }
            else
            {
                addImage(actionNekko2, float.Parse(actionArray[2]),float.Parse(actionArray[3]), float.Parse(actionArray[4]), float.Parse(actionArray[5]), actionArray[6], float.Parse(actionArray[7]),"none");
            }
            break;

            // remove:name:seconds.
            case "remove":
            remove(actionNekko2,float.Parse(actionArray[2]));
            break;

            case "addMask":
            //addMask:width:hight:positionX:positionY:positionZ:alpha:name

            string addMaskName = actionArray.Length > 7 ? actionArray[7] : "none";

            addMask(float.Parse(actionArray[1]),float.Parse(actionArray[2]), float.Parse(actionArray[3]), float.Parse(actionArray[4]), actionArray[5], float.Parse(actionArray[6]),addMaskName);
            break;

            case "addMaskChild":
            //addMaskChild:foremost:BabbleImage:0_15:1920:1080:0:0

            string addMaskChildName = actionArray.Length > 8 ? actionArray[8] : "none";

            addMaskChild(actionArray[1], actionArray[2], actionArray[3], float.Parse(actionArray[4]),float.Parse(actionArray[5]), float.Parse(actionArray[6]), float.Parse(actionArray[7]), addMaskChildName);
            break;

            // moveByMask:mask:dx:dy:seconds:maskOnly[:true]. The stop form adds the addImage¥
            // prefix because entries store the full object name.
            case "moveByMask":
            if(actionArray[2] == "stop")
            {
                touchEnabledStop("moveByMask","addImage¥" + actionArray[1]);
            }
            else
            {
                bool maskOnlyCheck = actionArray[5] == "true" ? true : false;
                bool touchEnabledCheck = actionArray.Length >= 7 ? actionArray[6] == "true" ? true : false : false ;

                moveByMask(findAddGameObject(actionArray[1]), float.Parse(actionArray[2]), float.Parse(actionArray[3]), float.Parse(actionArray[4]),maskOnlyCheck, touchEnabled: touchEnabledCheck);
            }
            break;

            // scaleToMask:mask:width:height:seconds[:true].
            case "scaleToMask":
            if(actionArray[2] == "stop")
            {
                touchEnabledStop("scaleToMask","addImage¥" + actionArray[1]);
            }
            else
            {
                bool touchEnabledCheck = actionArray.Length >= 6 ? actionArray[5] == "true" ? true : false : false ;
                scaleToMask(findAddGameObject(actionArray[1]),float.Parse(actionArray[2]),float.Parse(actionArray[3]), float.Parse(actionArray[4]),touchEnabled: touchEnabledCheck);
            }
            break;

            // animation:target:frames:timeFrame:loop:seconds runs frames, animation:target:stop
            // stops, and animation:target:end:image stops and shows image. Portrait and background
            // targets are the gameObjects of the Image fields tachie1–3 and back, whereas the
            // tweens use Tachie1–3 and Back.
            case "animation":
            GameObject objAnimation = actionArray[1] == "tachie1" || actionArray[1] == "Tachie1" ? tachie1.gameObject :
                                    actionArray[1] == "tachie2" || actionArray[1] == "Tachie2" ? tachie2.gameObject :
                                    actionArray[1] == "tachie3" || actionArray[1] == "Tachie3" ? tachie3.gameObject :
                                    actionArray[1] == "back" || actionArray[1] == "Back" ? back.gameObject :
                                    findAddGameObject(actionArray[1]);
            string objAnimationType = actionArray[1] == "tachie1" || actionArray[1] == "tachie2" || actionArray[1] == "tachie3"
                                    || actionArray[1] == "Tachie1" || actionArray[1] == "Tachie2" || actionArray[1] == "Tachie3" ? "tachie" :
                                    actionArray[1] == "back" || actionArray[1] == "Back" ? "back" :
                                    "other";
            if(actionArray[2] == "stop")
            {
                animationStopEnd(objAnimation);
            }
            else if(actionArray[2] == "end")
            {
                animationStopEnd(objAnimation,end:true,actionArray[3],objAnimationType);
            }
            else
            {
                bool loopCheck = actionArray[4] == null ? false : actionArray[4] == "true" ? true : false;
                float duration = actionArray[5] == null ? 0f : float.Parse(actionArray[5]);
                anime(objAnimationType, objAnimation, actionArray[2], float.Parse(actionArray[3]), loop: loopCheck, duration: duration);
            }
            break;

            case "back":
            //これはセーブのためだけに使う
            backNekko = "back"+ ":" + actionArray[1]  + ":" + actionArray[2];
            backSetup();
            break;

            case "tachie":
            //これはセーブのためだけに使う
            string collectString = actionArray[1];
            // All parts after the verb are joined back with ':' into the tachieNekko form.
            for (int i = 2; i < actionArray.Length; i++)
            {
                collectString = collectString + ":" + actionArray[i];
            }
            tachieNekko = collectString;
            tachieSetup();
            break;

            case "sound":
            //これはセーブのためだけに使う
            string collectStringSound = actionArray[1];
            // All parts after the verb are joined back with ':' into the soundNekko form.
            for (int i = 2; i < actionArray.Length; i++)
            {
                collectStringSound = collectStringSound + ":" + actionArray[i];
            }

            soundNekko = collectStringSound;
            soundSetup();
            break;

            // wait:seconds[:true].
            case "wait":
            bool waitTouchCheck = actionArray.Length >= 3 ? actionArray[2] == "true" ? true : false : false;

            wait(float.Parse(actionArray[1]),touchEnabled:waitTouchCheck);
            break;

            case "next":
            next();
            break;

            // clear is accepted and does nothing.
            case "clear":
            break;
        }
    }

    /// <summary>
    /// アクションの所要時間を返す
    /// </summary>
    /// <returns>所要時間</returns>
    float returnActionDuration(string actionName)
    {
        // Gives the time actionSequence waits after each step. Fixed values match the motion
        // coroutines' own durations. Tweens return their seconds field, or 0 for stop; slide
        // returns its pan length plus the 1-second fade-in; an animation returns its duration when
        // looping, otherwise timeFrame × frames. Unknown verbs give 0.
        int check = actionName.IndexOf(":");

        if(check == -1)//なかったら一つの文で終わている
        {
            returnActionNekko = actionName;
        }
        else
        {
            returnActionArray = actionName.Split(':');//配列にする

            returnActionNekko = returnActionArray[0];
        }

        switch (returnActionNekko)
        {
            case "pyon":
            return 0.4f;

            case "buruburu":
            return 1f;

            case "uwa":
            return 0.5f;

            case "otto":
            return 0.5f;

            case "gyu":
            return 0.5f;

            case "zun":
            return 1f;

            case "sa":
            return 0.4f;

            case "oogura":
            return 1f;

            case "kogura":
            return 1f;

            case "kura":
            return 0.2f;

            case "slide":
            return returnActionArray[1] == "end" || returnActionArray[1] == "stop" ? 0f : float.Parse(returnActionArray[1]) + 1f;

            case "moveTo":
            return returnActionArray[2] == "stop" ? 0f : float.Parse(returnActionArray[4]);

            case "moveBy":
            return returnActionArray[2] == "stop" ? 0f : float.Parse(returnActionArray[4]);

            case "scaleTo":
            return returnActionArray[2] == "stop" ? 0f : float.Parse(returnActionArray[4]);

            case "fade":
            return returnActionArray[2] == "stop" ? 0f : float.Parse(returnActionArray[4]);

            case "rotateTo":
            return returnActionArray[2] == "stop" ? 0f : float.Parse(returnActionArray[3]);

            case "rotateBy":
            return returnActionArray[2] == "stop" ? 0f : float.Parse(returnActionArray[3]);

            case "moveByMask":
            return returnActionArray[2] == "stop" ? 0f : float.Parse(returnActionArray[4]);

            case "scaleToMask":
            return returnActionArray[2] == "stop" ? 0f : float.Parse(returnActionArray[4]);

            case "remove":
            return float.Parse(returnActionArray[2]);

            case "animation":
            switch(returnActionArray[2])
            {
                case "stop":
                return 0;

                case "end":
                return 0;
            }

            bool loopCheck = returnActionArray[4] == null ? false : returnActionArray[4] == "true" ? true : false;
            if(loopCheck)
            {
                // With loop, animation:cat:a^b:0.5:true:3 waits 3 seconds; without loop, a^b at
                // 0.5 waits 1 second.
                return float.Parse(returnActionArray[5]);
            }

            string[] imageArrayAnimation = returnActionArray[2].Split('^');
            return float.Parse(returnActionArray[3]) * imageArrayAnimation.Length;

            case "wait":
            return float.Parse(returnActionArray[1]);
        }
        return 0;
    }

    /// <summary>
    /// Moves one slot up by 30 × pyonCurve over 0.4 seconds, timed from the batch's startTime, then
    /// puts it back where it started.
    /// </summary>
    IEnumerator pyon(int number)
    {
        float duration = !skip ? 0.4f : skipDuration;

        GameObject tachie = TachieArray[number];

        Vector2 initPosition = tachie.transform.localPosition;
        Vector2 movePosition = new Vector2(0,30f);

        while(Time.time - startTime <= duration)
        {
            backCount = 1;
            tachie.transform.localPosition = initPosition + movePosition * pyonCurve.Evaluate((Time.time - startTime)/duration);
            yield return 0;
        }

        tachie.transform.localPosition = initPosition;
        backCount = 0;
    }

    /// <summary>
    /// Shakes one slot sideways by 5 × buruburuCurve for 1 second, then restores its position.
    /// </summary>
    IEnumerator buruburu(int number)
    {
        float duration = !skip ? 1f : skipDuration;

        GameObject tachie = TachieArray[number];

        Vector2 initPosition = tachie.transform.localPosition;
        Vector2 movePosition = new Vector2(5,0);

        while(Time.time - startTime <= duration)
        {
            backCount = 1;
            tachie.transform.localPosition = initPosition + movePosition * buruburuCurve.Evaluate((Time.time - startTime)/duration);
            yield return 0;
        }

        tachie.transform.localPosition = initPosition;
        backCount = 0;
    }

    /// <summary>
    /// Moves the first slot toward the second and pushes the second away. RL is -1 when the first
    /// slot is at or left of the second. With the first at -320 and the second at 320, the first
    /// moves 640 - 300 = 340 and the second +300 at curve value 1. Positions are not restored
    /// afterwards.
    /// </summary>
    IEnumerator uwa(string number)
    {
        float duration = !skip ? 0.5f : skipDuration;

        GameObject zensya = TachieArray[int.Parse(number.Substring(0,1)) - 1];
        GameObject kousya = TachieArray[int.Parse(number.Substring(1,1)) - 1];

        Vector2 initPosition1 = zensya.transform.localPosition;
        Vector2 initPosition2 = kousya.transform.localPosition;

        //幅を足して調整
        float RL = 0 >= initPosition1.x - initPosition2.x ? -1f : 1f;
        Vector2 movePosition1 = new Vector2(initPosition2.x - initPosition1.x + 300f * RL,0);//上手は動く方向を左上に
        Vector2 movePosition2 = new Vector2(300f * -RL,0);

        while(Time.time - startTime <= duration)
        {
            backCount = 1;
            zensya.transform.localPosition = initPosition1 + movePosition1 * uwaCurve1.Evaluate((Time.time - startTime)/duration);
            kousya.transform.localPosition = initPosition2 + movePosition2 * uwaCurve2.Evaluate((Time.time - startTime)/duration);
            yield return 0;
        }

        backCount = 0;
    }

    /// <summary>
    /// Like uwa, but the second slot moves only 30 away from the first.
    /// </summary>
    IEnumerator otto(string number)
    {
        float duration = !skip ? 0.5f : skipDuration;

        GameObject zensya = TachieArray[int.Parse(number.Substring(0,1)) - 1];
        GameObject kousya = TachieArray[int.Parse(number.Substring(1,1)) - 1];

        Vector2 initPosition1 = zensya.transform.localPosition;
        Vector2 initPosition2 = kousya.transform.localPosition;

        //幅を足して調整
        float RL = 0 >= initPosition1.x - initPosition2.x ? -1f : 1f;
        Vector2 movePosition1 = new Vector2(initPosition2.x - initPosition1.x + 300f * RL,0);//上手は動く方向を左上に
        Vector2 movePosition2 = new Vector2(30f * -RL,0);

        while(Time.time - startTime <= duration)
        {
            backCount = 1;
            zensya.transform.localPosition = initPosition1 + movePosition1 * uwaCurve1.Evaluate((Time.time - startTime)/duration);
            kousya.transform.localPosition = initPosition2 + movePosition2 * uwaCurve2.Evaluate((Time.time - startTime)/duration);
            yield return 0;
        }

        backCount = 0;
    }

    /// <summary>
    /// Like uwa, but the second slot moves 30 toward the first.
    /// </summary>
    IEnumerator gyu(string number)
    {
        float duration = !skip ? 0.5f : skipDuration;

        GameObject zensya = TachieArray[int.Parse(number.Substring(0,1)) - 1];
        GameObject kousya = TachieArray[int.Parse(number.Substring(1,1)) - 1];

        Vector2 initPosition1 = zensya.transform.localPosition;
        Vector2 initPosition2 = kousya.transform.localPosition;

        //幅を足して調整
        float RL = 0 >= initPosition1.x - initPosition2.x ? -1f : 1f;
        Vector2 movePosition1 = new Vector2(initPosition2.x - initPosition1.x + 300f * RL,0);//上手は動く方向を左上に
        Vector2 movePosition2 = new Vector2(30f * RL,0);

        while(Time.time - startTime <= duration)
        {
            backCount = 1;
            zensya.transform.localPosition = initPosition1 + movePosition1 * uwaCurve1.Evaluate((Time.time - startTime)/duration);
            kousya.transform.localPosition = initPosition2 + movePosition2 * uwaCurve2.Evaluate((Time.time - startTime)/duration);
            yield return 0;
        }

        backCount = 0;
    }

    /// <summary>
    /// Drops one slot by 50 × zunCurve over 1 second, then restores its position.
    /// </summary>
    IEnumerator zun(int number)
    {
        float duration = !skip ? 1f : skipDuration;

        GameObject tachie = TachieArray[number];

        Vector2 initPosition = tachie.transform.localPosition;
        Vector2 movePosition = new Vector2(0,-50);

        while(Time.time - startTime <= duration)
        {
            backCount = 1;
            tachie.transform.localPosition = initPosition + movePosition * zunCurve.Evaluate((Time.time - startTime)/duration);
            yield return 0;
        }

        tachie.transform.localPosition = initPosition;
        backCount = 0;
    }


    /// <summary>
    /// Shifts one slot left by 10 along pyonCurve over 0.4 seconds, then restores its position.
    /// </summary>
    IEnumerator sa(int number)
    {
        float duration = !skip ? 0.4f : skipDuration;

        GameObject tachie = TachieArray[number];

        Vector2 initPosition = tachie.transform.localPosition;
        Vector2 movePosition = new Vector2(-10f,0);

        while(Time.time - startTime <= duration)
        {
            backCount = 1;
            tachie.transform.localPosition = initPosition + movePosition * pyonCurve.Evaluate((Time.time - startTime)/duration);
            yield return 0;
        }

        tachie.transform.localPosition = initPosition;
        backCount = 0;
    }

    /// <summary>
    /// Shakes the background and all three slots together by -20, 20 using guraCurve1 and
    /// guraCurve2, while guraCurve3 enlarges the background by up to 2%, for 1 second. Everything
    /// then returns to where it started.
    /// </summary>
    IEnumerator oogura()
    {
        float duration = !skip ? 1f : skipDuration;

        Vector3 initScale = Back.transform.localScale;
        Vector3 moveScale = initScale * 0.02f;

        float initBackX = Back.transform.localPosition.x;
        float initBackY = Back.transform.localPosition.y;
        float initTachie1X = Tachie1.transform.localPosition.x;
        float initTachie1Y = Tachie1.transform.localPosition.y;
        float initTachie2X = Tachie2.transform.localPosition.x;
        float initTachie2Y = Tachie2.transform.localPosition.y;
        float initTachie3X = Tachie3.transform.localPosition.x;
        float initTachie3Y = Tachie3.transform.localPosition.y;

        float moveX = -20f;
        float moveY = 20f;

        Vector2 position = Back.transform.localPosition;
        Vector2 position1 = Tachie1.transform.localPosition;
        Vector2 position2 = Tachie2.transform.localPosition;
        Vector2 position3 = Tachie3.transform.localPosition;

        while(Time.time - startTime <= duration)
        {
            backCount = 1;

            Back.transform.localScale = initScale + moveScale * guraCurve3.Evaluate((Time.time - startTime)/duration);

            position.x = initBackX + moveX * guraCurve1.Evaluate((Time.time - startTime)/duration);
            position.y = initBackY + moveY * guraCurve2.Evaluate((Time.time - startTime)/duration);

            position1.x = initTachie1X + moveX * guraCurve1.Evaluate((Time.time - startTime)/duration);
            position1.y = initTachie1Y + moveY * guraCurve2.Evaluate((Time.time - startTime)/duration);

            position2.x = initTachie2X + moveX * guraCurve1.Evaluate((Time.time - startTime)/duration);
            position2.y = initTachie2Y + moveY * guraCurve2.Evaluate((Time.time - startTime)/duration);

            position3.x = initTachie3X + moveX * guraCurve1.Evaluate((Time.time - startTime)/duration);
            position3.y = initTachie3Y + moveY * guraCurve2.Evaluate((Time.time - startTime)/duration);

            Back.transform.localPosition = position;
            Tachie1.transform.localPosition = position1;
            Tachie2.transform.localPosition = position2;
            Tachie3.transform.localPosition = position3;

            yield return 0;
        }

        position.x = initBackX;
        position.y = initBackY;
        position1.x = initTachie1X;
        position1.y = initTachie1Y;
        position2.x = initTachie2X;
        position2.y = initTachie2Y;
        position3.x = initTachie3X;
        position3.y = initTachie3Y;

        Back.transform.localPosition = position;
        Tachie1.transform.localPosition = position1;
        Tachie2.transform.localPosition = position2;
        Tachie3.transform.localPosition = position3;

        Back.transform.localScale = initScale;

        backCount = 0;
    }

    /// <summary>
    /// A smaller shake: -5, 5 and 1% scale, with the same curves and the same restore.
    /// </summary>
    IEnumerator kogura()
    {
        float duration = !skip ? 1f : skipDuration;

        Vector3 initScale = Back.transform.localScale;
        Vector3 moveScale = initScale * 0.01f;

        float initBackX = Back.transform.localPosition.x;
        float initBackY = Back.transform.localPosition.y;
        float initTachie1X = Tachie1.transform.localPosition.x;
        float initTachie1Y = Tachie1.transform.localPosition.y;
        float initTachie2X = Tachie2.transform.localPosition.x;
        float initTachie2Y = Tachie2.transform.localPosition.y;
        float initTachie3X = Tachie3.transform.localPosition.x;
        float initTachie3Y = Tachie3.transform.localPosition.y;

        float moveX = -5f;
        float moveY = 5f;

        Vector2 position = Back.transform.localPosition;
        Vector2 position1 = Tachie1.transform.localPosition;
        Vector2 position2 = Tachie2.transform.localPosition;
        Vector2 position3 = Tachie3.transform.localPosition;

        while(Time.time - startTime <= duration)
        {
            backCount = 1;

            Back.transform.localScale = initScale + moveScale * guraCurve3.Evaluate((Time.time - startTime)/duration);

            position.x = initBackX + moveX * guraCurve1.Evaluate((Time.time - startTime)/duration);
            position.y = initBackY + moveY * guraCurve2.Evaluate((Time.time - startTime)/duration);

            position1.x = initTachie1X + moveX * guraCurve1.Evaluate((Time.time - startTime)/duration);
            position1.y = initTachie1Y + moveY * guraCurve2.Evaluate((Time.time - startTime)/duration);

            position2.x = initTachie2X + moveX * guraCurve1.Evaluate((Time.time - startTime)/duration);
            position2.y = initTachie2Y + moveY * guraCurve2.Evaluate((Time.time - startTime)/duration);

            position3.x = initTachie3X + moveX * guraCurve1.Evaluate((Time.time - startTime)/duration);
            position3.y = initTachie3Y + moveY * guraCurve2.Evaluate((Time.time - startTime)/duration);

            Back.transform.localPosition = position;
            Tachie1.transform.localPosition = position1;
            Tachie2.transform.localPosition = position2;
            Tachie3.transform.localPosition = position3;

            yield return 0;
        }

        position.x = initBackX;
        position.y = initBackY;
        position1.x = initTachie1X;
        position1.y = initTachie1Y;
        position2.x = initTachie2X;
        position2.y = initTachie2Y;
        position3.x = initTachie3X;
        position3.y = initTachie3Y;

        Back.transform.localPosition = position;
        Tachie1.transform.localPosition = position1;
        Tachie2.transform.localPosition = position2;
        Tachie3.transform.localPosition = position3;

        Back.transform.localScale = initScale;

        backCount = 0;
    }

    /// <summary>
    /// A quick 0.2-second sway of 20 to the right with a 2% background swell, all on pyonCurve,
    /// then restored.
    /// </summary>
    IEnumerator kura()
    {
        float duration = !skip ? 0.2f : skipDuration;

        Vector3 initScale = Back.transform.localScale;
        Vector3 moveScale = initScale * 0.02f;

        Vector2 initPosition = Back.transform.localPosition;
        Vector2 initPosition1 = Tachie1.transform.localPosition;
        Vector2 initPosition2 = Tachie2.transform.localPosition;
        Vector2 initPosition3 = Tachie3.transform.localPosition;

        Vector2 movePosition = new Vector2(20f,0);

        while(Time.time - startTime <= duration)
        {
            backCount = 1;

            Back.transform.localScale = initScale + moveScale * pyonCurve.Evaluate((Time.time - startTime)/duration);

            Back.transform.localPosition = initPosition + movePosition * pyonCurve.Evaluate((Time.time - startTime)/duration);
            Tachie1.transform.localPosition = initPosition1 + movePosition * pyonCurve.Evaluate((Time.time - startTime)/duration);
            Tachie2.transform.localPosition = initPosition2 + movePosition * pyonCurve.Evaluate((Time.time - startTime)/duration);
            Tachie3.transform.localPosition = initPosition3 + movePosition * pyonCurve.Evaluate((Time.time - startTime)/duration);

            yield return 0;
        }

        Back.transform.localPosition = initPosition;
        Tachie1.transform.localPosition = initPosition1;
        Tachie2.transform.localPosition = initPosition2;
        Tachie3.transform.localPosition = initPosition3;

        Back.transform.localScale = initScale;

        backCount = 0;
    }

    /// <summary>
    /// Toggles weather. If a rainS instance exists, the tracked weather object is destroyed and
    /// WEATHER cleared; otherwise any other weather is replaced with a new rainS under the canvas
    /// and WEATHER records it.
    /// </summary>
    void rainS()
    {
        GameObject weatherCheck = GameObject.Find("rainS(Clone)");
        if(weatherCheck)
        {
            Destroy(weather);
            WEATHER = "00";
        }
        else
        {
            if(weather)
            {
                Destroy(weather);
            }

            weather = Instantiate(RainS);
            weather.AddComponent<RectTransform>();
            weather.GetComponent<RectTransform>().SetParent(canvasRect, false);
            WEATHER = "rainS";
        }
    }

    /// <summary>
    /// The same toggle for rainM.
    /// </summary>
    void rainM()
    {
        GameObject weatherCheck = GameObject.Find("rainM(Clone)");
        if(weatherCheck)
        {
            Destroy(weather);
            WEATHER = "00";
        }
        else
        {
            if(weather)
            {
                Destroy(weather);
            }

            weather = Instantiate(RainM);
            weather.AddComponent<RectTransform>();
            weather.GetComponent<RectTransform>().SetParent(canvasRect, false);
            WEATHER = "rainM";
        }
    }

    /// <summary>
    /// The same toggle for rainL.
    /// </summary>
    void rainL()
    {
        GameObject weatherCheck = GameObject.Find("rainL(Clone)");
        if(weatherCheck)
        {
            Destroy(weather);
            WEATHER = "00";
        }
        else
        {
            if(weather)
            {
                Destroy(weather);
            }

            weather = Instantiate(RainL);
            weather.AddComponent<RectTransform>();
            weather.GetComponent<RectTransform>().SetParent(canvasRect, false);
            WEATHER = "rainL";
        }
    }

    /// <summary>
    /// The same toggle for snow.
    /// </summary>
    void snow()
    {
        GameObject weatherCheck = GameObject.Find("snow(Clone)");
        if(weatherCheck)
        {
            Destroy(weather);
            WEATHER = "00";
        }
        else
        {
            if(weather)
            {
                Destroy(weather);
            }

            weather = Instantiate(Snow);
            weather.AddComponent<RectTransform>();
            weather.GetComponent<RectTransform>().SetParent(canvasRect, false);
            WEATHER = "snow";
        }
    }

    /// <summary>
    /// end resets the background and stops panning; stop sets a 1.5 scale and stops panning; a
    /// number N fades in a 1.5× copy at x -450 over 1 second from startTime, then moves Back there
    /// and pans it right by 900 over N seconds. CONDITION records the request for save().
    /// </summary>
    IEnumerator slide(string conditionAndDuration = "30.0")
    {
        if(conditionAndDuration == "end")
        {
            slideCondition = false;
            Back.transform.localScale = new Vector3(1,1,1);
            Back.transform.localPosition = Vector2.zero;
            CONDITION = "00";
        }
        else if(conditionAndDuration == "stop")
        {
            slideCondition = false;
            Back.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
            CONDITION = "slide:stop";
        }
        else
        {
            CONDITION = "slide:" + conditionAndDuration;
            slideCondition = true;
            // For example, slide:30.0 pans from -450 to 450 over 30 seconds, unless slideCondition
            // is cleared first.
            float duration = float.Parse(conditionAndDuration);
            Vector2 movePosition = new Vector2(900f,0);

            InstantBack.GetComponent<CanvasGroup>().alpha = 0f;
            instantBack.sprite = back.sprite;
            Vector3 initScale = InstantBack.transform.localScale;
            InstantBack.transform.localScale = initScale * 1.5f;
            InstantBack.transform.localPosition = new Vector2(-450,0);

            while(Time.time - startTime <= 1f)
            {
                backCount = 1;
                InstantBack.GetComponent<CanvasGroup>().alpha = 0 + 1f * nomalAnimationCurve.Evaluate((Time.time - startTime)/1f);
                yield return 0;
            }
            backCount = 0;

            float slideStartTime = Time.time;
            // Back is enlarged by 1.5 relative to its current scale, so a scale of 1 becomes 1.5.
            Vector3 initBackScale = Back.transform.localScale;
            Back.transform.localScale = initBackScale * 1.5f;
            Back.transform.localPosition = new Vector2(-450,0);
            InstantBack.GetComponent<CanvasGroup>().alpha = 0f;
            InstantBack.transform.localScale = new Vector3(1,1,1);
            InstantBack.transform.localPosition = Vector2.zero;

            while(Time.time - slideStartTime <= duration)
            {
                if(slideCondition)
                {
                    Back.transform.localPosition = new Vector2(-450,0) + movePosition * nomalAnimationCurve.Evaluate((Time.time - slideStartTime)/duration);
                }
                else
                {
                    break;
                }
                yield return 0;
            }
        }
    }

    /// <summary>
    /// Toggles the letterbox. Removing it uses a touchEnabled fade that destroys the instance at the
    /// end, so the next call makes a new one.
    /// </summary>
    void letterBox()
    {
        GameObject letterBox = GameObject.Find("ConditionLetterBox(Clone)");
        float duration = !skip ? 1f : skipDuration;

        if(letterBox)
        {
            // Removal is touch-enabled, so the player can keep reading while the letterbox fades
            // out.
            fade(letterBox,startAlpha:1,resultAlpha:0,duration:duration,touchEnabled:true,destroy:true);

            LETTERBOX = "00";
        }
        else
        {
            GameObject newLetterBox = Instantiate(LetterBox);
            // The new letterbox goes under BackRectTransform and fades in with input blocked;
            // LETTERBOX records it for save().
            newLetterBox.GetComponent<RectTransform>().SetParent(BackRectTransform, false);

            fade(newLetterBox,startAlpha:0,resultAlpha:1,duration:duration,touchEnabled:false);

            LETTERBOX = "letterbox";
        }
    }
}
