/*
 * Walks a small creature around the planet by turning its parent's z angle toward a random target
 * between -25 and 25 degrees. Every 0.2 s the legs swap a 6.5 degree swing. The sprite is mirrored
 * when the walking direction changes, and speed builds from 1 up to 2 degrees per second. On
 * reaching the target, stop pauses Update for up to 6 s, and sometimes it adds a 10 s sleep pose
 * moved in and out with moveBy.
 */
using UnityEngine;
using System.Collections;

public class meScript : enemyClass
{
    private planetScript planet;
    private GameObject me;
    private GameObject[] legs;

    private bool once = true;
    private bool isAttack = false;
    private float attackSpan = 2;
    private float attackSpanValue = 4;
    private bool isRight = true;

    private float targetPosition;

    private bool wait;
    private float warkDeray = 0;
    private bool warkBool = true;

    public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    
    void Start()
    {
        planet = GameObject.FindWithTag("planet").GetComponent<planetScript>();
        me = transform.GetChild(0).gameObject;
        legs = new GameObject[] { me.transform.GetChild(0).gameObject, me.transform.GetChild(1).gameObject };

        targetPosition = -25f + random(50);

        defaultScale = me.transform.localScale.x;

        speed = 1f;
        maxSpeed = 2f;
        addSpeed = 1f;
        defaultSpeed = speed;
    }

    void Update()
    {
        if (wait)
            return;

        warkDeray += Time.deltaTime;

        if (0.2f < warkDeray)
        {
            float warkRotL = warkBool ? 6.5f : 0f;
            float warkRotR = warkBool ? 0f : 6.5f;

            localRotateTo(legs[0], warkRotL, 0.1f);
            localRotateTo(legs[1], warkRotR, 0.1f);

            warkDeray = 0f;
            warkBool = !warkBool;
        }

        // offset is the signed angle from target to current. A target of 10 with a current angle
        // of 350 gives -20, so the creature faces left and turns z upward toward 10.
        float offset = Mathf.DeltaAngle(targetPosition, transform.localEulerAngles.z);

        if (offset < 0)
        {
            if (isRight)
            {
                me.transform.localScale = new Vector2(-defaultScale, defaultScale);
                isRight = false;
                speed = defaultSpeed;
            }
        }
        else
        {
            if (!isRight)
            {
                me.transform.localScale = new Vector2(defaultScale, defaultScale);
                isRight = true;
                speed = defaultSpeed;
            }
        }

        int direction = !isRight ? 1 : -1;

        transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + speed * direction * Time.deltaTime);

        // Speed grows by 1 per second and is capped at 2, so it peaks after 1 s of walking in one
        // direction; a direction flip resets it.
        speed += addSpeed * Time.deltaTime;
        speed = speed > maxSpeed ? maxSpeed : speed;


        // Within 1 degree the next target is rolled and the legs straighten. stop sets wait in
        // this same frame, which halts walking and leg swings.
        if (Mathf.Abs(offset) < 1f)
        {
            speed = defaultSpeed;
            targetPosition = -25f + random(50);
            StartCoroutine(stop(random(6f)));
            localRotateTo(legs[0], 0, 0.3f);
            localRotateTo(legs[1], 0, 0.3f);
        }
    }


    private IEnumerator stop(float duration)
    {
        wait = true;
        // The roll passes only above 0.8 of its range, so about one stop in five turns into a
        // sleep lasting 10 s longer.
        bool sleep = random(5) > 4;
        duration = sleep ? duration + 10 : duration;

        if (sleep)
        {
            moveBy(me, 0, -0.07f, 1, curve);
            moveBy(legs[0], 0, 0.63f, 1, curve);
            moveBy(legs[1], 0, 0.63f, 1, curve);
        }

        yield return new WaitForSeconds(duration);
        
        if (sleep)
        {
            moveBy(me, 0, 0.07f, 1, curve);
            moveBy(legs[0], 0, -0.63f, 1, curve);
            moveBy(legs[1], 0, -0.63f, 1, curve);

            // The extra second lets the 1 s wake-up moves finish before walking resumes.
            yield return new WaitForSeconds(1);
        }
        wait = false;
    }
}
