/*
 * Drives one robot enemy that moves by rotating its own transform about z, so its z angle acts as
 * its position. Each frame, Update picks up song changes and checks for death. It then either
 * turns toward its target, speeding up to maxSpeed, or, within both robots' rimitRange, holds in
 * attack mode and strikes every few seconds. Targets are the nearest objects tagged robot1,
 * robot2, robot5 or robot7, chosen again every second and whenever the target is gone. While
 * planet.writing is set, Update and the vibration pause. At zero life the robot turns grey,
 * becomes a cloud, drops parts and destroys itself.
 */
using System.Collections;
using System.Collections.Generic; 
using UnityEngine;

public class robot1 : enemyClass {
    planetScript planet;
    GameObject robot;

    Coroutine vibrationCoroutine;
    Coroutine attackCoroutine;

    GameObject target;
    enemyClass targetScript;

    /// <summary>
    /// Tag suffixes that targetChoice appends to "robot" when searching for candidates.
    /// </summary>
    int[] targetNumber = {1, 2, 5, 7};

    /// <summary>
    /// Seconds since the last strike. attackSpan is the gap that must pass before the next one.
    /// </summary>
    float attackDeray;
    float attackSpan = 2;
    /// <summary>
    /// Base strike gap: 1.5 s normally and 1.1 s while the song plays, with random(1) added each
    /// time.
    /// </summary>
    float attackSpanValue = 1.5f;

    bool isAttack;
    bool isRight = true;
    /// <summary>
    /// Last seen planet.song. Comparing against it each frame applies the song multipliers only
    /// once per change.
    /// </summary>
    bool song;
    /// <summary>
    /// Ensures the break sequence starts only once, since life stays at or below 0 on later frames.
    /// </summary>
    bool once = true;
    void Start() {
        planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();

        // Child 0 is the visible body: it is flipped, vibrated and tinted, while the parent
        // carries the rotation.
        robot = transform.GetChild(0).gameObject;

        maxLife = 10;
        life = maxLife;

        damageValue = 2;

        speed = 1f;
        maxSpeed = 3f;
        addSpeed = 3f;
        defaultSpeed = speed;

        defaultScale = robot.transform.localScale.x;

        // The handle is kept so the vibration can be stopped when the robot breaks.
        vibrationCoroutine = StartCoroutine(vibration());

        lifeMeterSetup(0.7f);

        StartCoroutine(keepTargetChoice());
    }
    void Update () {
        if (planet.writing) {
            return;
        }
        
        lifeMeterDisplay(0, 1.3f, robot);

        if (song != planet.song) {
            song = planet.song;
            if (song) {
                // Tripling on entry and dividing on exit restores the base values, for example
                // maxSpeed 3 to 9 and back to 3. speed itself is not scaled.
                maxSpeed *= 3;
                addSpeed *= 3;
                damageValue *= 3;
                attackSpanValue = 1.1f;
            } else {
                maxSpeed /= 3;
                addSpeed /= 3;
                damageValue /= 3;
                attackSpanValue = 1.5f;
            }
        }

        //体力が0になったら
        if (life <= 0) {
            if (once) {
                breakRobot();
                once = false;

                // Vibration and any running strike are stopped first, so neither moves the body
                // nor deals damage during the break animation.
                StopCoroutine(vibrationCoroutine);
                stopAttack();
                StartCoroutine(breakRobot());
            }
            return;
        }
        
        attackDeray += Time.deltaTime;

        if (target == null) {
            targetChoice();

            stopAttack();

        } else {
            // DeltaAngle(target, own) is own minus target, wrapped to -180..180, so a negative
            // value means the target lies at a larger angle. Example: own 30 and target 50 give
            // -20. The body flips, lr becomes 1 and z increases toward 50.
            float rotateGap = Mathf.DeltaAngle(target.transform.localEulerAngles.z, transform.localEulerAngles.z);//shortestRotationAngle

            if (rotateGap < 0) {
                if (isRight) {
                    robot.transform.localScale = new Vector2(-defaultScale, defaultScale);
                    isRight = false;
                    // Changing direction resets speed, so the robot accelerates again from
                    // defaultSpeed.
                    speed = defaultSpeed;
                }
            } else {
                if (!isRight) {
                    robot.transform.localScale = new Vector2(defaultScale, defaultScale);
                    isRight = true;
                    speed = defaultSpeed;
                }
            }
            int lr = (!isRight) ? 1 : -1;//向かい合う方向を１にする

            if (isAttack) {//攻撃中の場合
                // Attack mode holds until the gap exceeds the combined ranges plus 1 degree, which
                // leaves a band above the entry test. For example, with ranges summing to 5 it
                // enters under 5 and leaves only above 6.
                if (Mathf.Abs(rotateGap) < targetScript.rimitRange+rimitRange+1) {
			        if (attackDeray > attackSpan) {//攻撃する
                        attackCoroutine = StartCoroutine(attack());
				        attackDeray = 0f;
                        attackSpan = attackSpanValue  + random(1);
			        }

                    //間近に迫っている場合距離を保つ
                    if (Mathf.Abs(rotateGap) < targetScript.rimitRange+rimitRange) {
                        // When closer than the combined ranges, it drifts away at a quarter of its
                        // speed to keep spacing.
                        transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + speed / 4 * -lr * Time.deltaTime);
                    }
                } else {
                    stopAttack();
                    isAttack = false;
                }
            } else {//回転中の場合
                transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + speed * lr * Time.deltaTime);

                // Example: speed 1 and addSpeed 3 give 2.5 after 0.5 s, then the next line caps it
                // at maxSpeed 3.
                speed += addSpeed * Time.deltaTime;
                speed = speed > maxSpeed ? maxSpeed : speed;

                if (Mathf.Abs(rotateGap) < targetScript.rimitRange+rimitRange) {
                    isAttack = true;
                    speed = defaultSpeed;
                }
            }
        }
    }
    /// <summary>
    /// A lunge built from three relative rotations: 0.5 away, 0.7 toward, then 0.5 away, a net 0.3
    /// degrees away from the target. Damage lands 0.6 s in, so a stopAttack before then cancels it.
    /// Rotations already started keep running as separate coroutines.
    /// </summary>
    IEnumerator attack() {
        int lr = (!isRight) ? 1 : -1;//向かい合う方向を１にする
        rotateBy(gameObject, -0.5f * lr, 0.3f);
        yield return new WaitForSeconds(0.3f);
        rotateBy(gameObject, 0.7f * lr, 0.2f);
        yield return new WaitForSeconds(0.3f);
        targetScript.life -= damageValue;
        rotateBy(gameObject, -0.5f * lr, 0.5f);
    }
    void stopAttack() {
        if (attackCoroutine != null) {
            StopCoroutine(attackCoroutine);
        }
    }
    void targetChoice() {
        GameObject tempRobot = null;
        // Score is the absolute angle gap plus the candidate's rimitRange, and the lowest wins.
        // For example, 20° with range 2 scores 22 and beats 15° with range 10 at 25.
        float choiceRotateGap = 360;
        foreach(int number in targetNumber) {
            // FindGameObjectsWithTag returns only active objects.
            GameObject[] robotGroup = GameObject.FindGameObjectsWithTag("robot" + number);
            foreach (GameObject candidate in robotGroup) {
                if (candidate == gameObject) {
                    continue;
                }
                float rotateGetGap = Mathf.DeltaAngle(transform.localEulerAngles.z, candidate.transform.localEulerAngles.z);//shortestRotationAngle
                rotateGetGap = Mathf.Abs(rotateGetGap)+candidate.GetComponent<enemyClass>().rimitRange;
                if (rotateGetGap < choiceRotateGap) {
                    
                    choiceRotateGap = rotateGetGap;
                    tempRobot = candidate;
                }
            }
        }
        // With no candidate found, target is left as it was.
        if (tempRobot != null) {
            target = tempRobot;
            targetScript = target.GetComponent<enemyClass>();
        }
    }
    /// <summary>
    /// Because this re-chooses every second, a nearer robot can replace the target mid-attack.
    /// isAttack carries over, and the next frame's gap test against the new target decides whether
    /// attack mode continues.
    /// </summary>
    IEnumerator keepTargetChoice() {
        while(true) {
            yield return new WaitForSeconds(1f);
            targetChoice();
        }
    }
    /// <summary>
    /// Takes about 1.4 s: a 0.2 s grey tint, the cloud sprite, a 0.1 drop and a 1 s fade with parts
    /// dropped, then removal of the life meter and the robot.
    /// </summary>
    IEnumerator breakRobot() {//体力が無くなったら//動かなくする、雲になる、子オブジェクトから落ちる
        coloration(robot, 206, 206, 206, 255, 0.2f);
        yield return new WaitForSeconds(0.2f);
        robot.GetComponent<SpriteRenderer>().sprite = cloud;
        robot.transform.localRotation = Quaternion.Euler(0, 0, 0);
        // A zero duration makes this shift instant.
        moveBy(robot, 0,-0.1f,0);
        coloration(robot, 206, 206, 206, 0, 1);
        dropParts();
        yield return new WaitForSeconds(1.2f);
        Destroy(lifeMeter.gameObject);
        Destroy(gameObject);
    }
    void dropParts() {
        planetScript planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();
        GameObject dropPartsPrefab = Resources.Load<GameObject>("Prefabs/enemy/dropParts");
        Transform robotGroup = GameObject.FindWithTag("robotGroup").transform;
        // Integer Random.Range excludes its upper bound, so 1 to 4 parts drop and spriteIndex is 0
        // to 2.
        int dropCount = Random.Range(1,5);
        int maxPowerCount = 1;
        for(;dropCount > 0;dropCount--) {
            int spriteIndex = Random.Range(0,(3 * maxPowerCount));

            GameObject instance = Instantiate(dropPartsPrefab);
            GameObject body = instance.transform.GetChild(0).gameObject;

            // Each part sits under robotGroup at its origin, rotated to this robot's angle with
            // its body at the robot's height, so it appears where the robot was.
            instance.transform.SetParent(robotGroup);
            instance.transform.localPosition = Vector2.zero;
            instance.transform.localScale = Vector2.one;
            body.transform.localPosition = new Vector2(0,robot.transform.localPosition.y);
            instance.transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z);
            // spriteIndex / 3 picks the row and spriteIndex % 3 the column. With maxPowerCount 1
            // that is row 0, e.g. 2 gives [0][2].
            body.GetComponent<SpriteRenderer>().sprite = planet.dropPartsSprites[spriteIndex / 3][spriteIndex % 3];
        }
    }
    /// <summary>
    /// Every 0.1 s the body shifts 0.008 in one of four directions over 0.05 s and back again,
    /// netting zero movement.
    /// </summary>
    IEnumerator vibration() {//微振動
        int direction = 0;
        float moveLevel = 0.008f;
        float duration = 0.05f;
        while (true) {
            // While planet.writing is set, this waits one frame at a time instead of shaking.
            if (planet.writing) {
                yield return 0;
                continue;
            }
            direction = Random.Range(0, 4);
            Vector2 offset = (direction == 0) ? new Vector2(moveLevel, 0) : 
                            (direction == 1) ? new Vector2(-moveLevel, 0) : 
                            (direction == 2) ? new Vector2(0, moveLevel) : new Vector2(0, -moveLevel);
            moveBy(robot, offset.x,offset.y,duration);
            yield return new WaitForSeconds(duration);
            moveBy(robot,-offset.x,-offset.y,duration);
            yield return new WaitForSeconds(duration);
        }
    }
}
