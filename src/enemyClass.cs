/*
 * Base class for enemies built on publicAction. It tracks life against maxLife and creates a
 * Slider life meter under the object tagged "Canvas". It keeps that meter placed over the enemy
 * and colors it clear when life runs out. It starts coroutines that tween position, rotation and
 * scale frame by frame along nomalAnimationCurve or a given curve. removeRobot needs a robot7
 * component on the same object: it fades every child sprite, then saves life to PlayerPrefs and
 * destroys both the meter and the enemy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class enemyClass : publicAction
{
    [System.NonSerialized]
    public float life = 100f;
    protected float maxLife = 100f;
    protected int level;

    //for damage
    public int damageValue;

    //for lifeMeter
    protected float moveX;
    protected float moveY;
    public GameObject lifeMeterPrefab;
    protected Slider lifeMeter;

    //for move
    protected float speed;
    protected float addSpeed;
    protected float maxSpeed;
    protected float defaultSpeed;
    protected float defaultScale;

    public Sprite cloud;
    public float rimitRange;


    void Start()
    {

    }


    void Update()
    {

    }

    protected void damage(int type)
    {
        switch (type)
        {
            case 0:

                break;
            default:
                break;
        }
    }




    /// <summary>
    /// Call this before lifeMeterDisplay, which writes to lifeMeter. The meter goes last among the
    /// canvas children so it draws on top, sits 0.5 above the enemy, and has its width scaled by
    /// scale.
    /// </summary>
    protected void lifeMeterSetup(float scale = 1)
    {
        RectTransform rectTransform = Instantiate(lifeMeterPrefab).GetComponent<RectTransform>();
        rectTransform.SetParent(GameObject.FindWithTag("Canvas").GetComponent<RectTransform>());
        rectTransform.transform.SetAsLastSibling();

        rectTransform.transform.position = new Vector3(transform.position.x, transform.position.y + 0.5f, 0f);
        rectTransform.localScale = new Vector3(scale, 1, 1);
        lifeMeter = rectTransform.GetComponent<Slider>();
    }

    protected void lifeMeterDisplay(float x = 0, float y = 0, GameObject obj = null)
    {
        GameObject target = obj == null ? gameObject : obj;
        // Zero counts as "not given": x stays 0, but y falls back to 0.5, so an explicit y offset
        // of 0 cannot be requested.
        float lifeMoveX = x == 0 ? 0f : x;
        float lifeMoveY = y == 0 ? 0.5f : y;

        // The fraction of life left, e.g. life 40 of maxLife 100 gives 0.4.
        lifeMeter.value = (life / maxLife);
        lifeMeter.transform.position = new Vector3(target.transform.position.x + lifeMoveX, target.transform.position.y + lifeMoveY, 0f);

        // At zero or less life, the fill image is made fully transparent so that no sliver of fill
        // stays visible.
        if (life <= 0)
        {
            lifeMeter.gameObject.transform.FindChild("Fill Area").transform.FindChild("Fill").GetComponent<Image>().color = new Color32(0, 0, 0, 0);
        }
    }

    public void removeRobot()
    {
        if (GetComponent<robot7>().isBreak)
            return;

        StartCoroutine(removeRobotSetup());
    }

    private IEnumerator removeRobotSetup()
    {
        // All child sprites fade together over 1 s. isBreak is checked again after the wait, so an
        // enemy that broke during the fade is kept rather than saved and destroyed.
        SpriteRenderer[] removeRobotParts = GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer robotSpr in removeRobotParts)
        {
            fadeSprite(robotSpr.gameObject, 1, 0, 1f);
        }

        yield return new WaitForSeconds(1f);
        if (!GetComponent<robot7>().isBreak)
        {
            // Life is rounded up before saving, e.g. 37.2 is stored as 38.
            PlayerPrefs.SetInt("ROBOT7_LIFE", Mathf.CeilToInt(life));
            Destroy(lifeMeter.gameObject);
            Destroy(gameObject);
        }
    }

    //action
    private void randomVector()
    {
        int moveDirectionX;
        int moveDirectionY;

        moveDirectionX = transform.position.x < 0 ? 1 : 9 < transform.position.x ? -1 : Random.Range(0, 2) == 0 ? 1 : -1;
        moveDirectionY = transform.position.z < 0 ? 1 : 5 < transform.position.z ? -1 : Random.Range(0, 2) == 0 ? 1 : -1;

        moveX = moveDirectionX * (4f + 2 * (Random.Range(0, 101) / 100));
        moveY = moveDirectionY * (2f + 2 * (Random.Range(0, 101) / 100));
    }

    //関数で移動
    protected void moveTo(GameObject obj, float resultPositionX, float resultPositionY, float duration)
    {
        StartCoroutine(moveToSetup(obj, resultPositionX, resultPositionY, duration));
    }

    /// <summary>
    /// Each frame adds a curve-weighted share of the distance, based on elapsed time divided by
    /// duration. A duration of 0 skips the loop and jumps straight to the target.
    /// </summary>
    protected IEnumerator moveToSetup(GameObject obj, float resultPositionX, float resultPositionY, float duration)
    {
        float moveToStartTime = Time.time;
        float initPositionX = obj.transform.localPosition.x;
        float initPositionY = obj.transform.localPosition.y;
        float movePositionX = resultPositionX - initPositionX;
        float movePositionY = resultPositionY - initPositionY;
        // Local position is written back as a Vector2, so the object's local z becomes 0.
        Vector2 position = obj.transform.localPosition;

        if (duration != 0)
        {
            while ((Time.time - moveToStartTime) <= duration)
            {
                // Once life reaches 0 the motion stops, and the check after the loop then skips
                // the final snap, leaving the object where it stopped.
                if (life <= 0)
                    break;

                position.x = initPositionX + movePositionX * nomalAnimationCurve.Evaluate((Time.time - moveToStartTime) / duration);
                position.y = initPositionY + movePositionY * nomalAnimationCurve.Evaluate((Time.time - moveToStartTime) / duration);
                obj.transform.localPosition = position;

                yield return 0;
            }
        }

        if (life > 0)
        {
            position.x = resultPositionX;
            position.y = resultPositionY;
            obj.transform.localPosition = position;
        }
    }

    //関数で回転
    protected void rotateTo(GameObject obj, float resultRotate, float duration)
    {
        StartCoroutine(rotateToSetup(obj, resultRotate, duration));
    }

    private IEnumerator rotateToSetup(GameObject obj, float resultRotate, float duration)
    {
        float rotateToStartTime = Time.time;
        float initRotate = obj.transform.eulerAngles.z % 360;
        // DeltaAngle gives the shortest signed turn. From 350 to a target of 10 it is +20, so the
        // angle runs 350 to 370 through 0 instead of turning back 340 degrees.
        float moveRotate = Mathf.DeltaAngle(initRotate, resultRotate);

        if (duration != 0)
        {
            while ((Time.time - rotateToStartTime) <= duration)
            {
                float rotate = initRotate + moveRotate * nomalAnimationCurve.Evaluate((Time.time - rotateToStartTime) / duration);

                obj.transform.rotation = Quaternion.Euler(0, 0, rotate);

                yield return 0;
            }
        }


        // The exact target angle is set after the loop, because the last frame's curve value may
        // stop short of it.
        obj.transform.rotation = Quaternion.Euler(0, 0, resultRotate);
    }

    //関数で回転
    protected void localRotateTo(GameObject obj, float resultRotate, float duration, AnimationCurve curve = null)
    {
        StartCoroutine(localRotateToSetup(obj, resultRotate, duration, curve));
    }

    private IEnumerator localRotateToSetup(GameObject obj, float resultRotate, float duration, AnimationCurve curve)
    {
        // A null curve falls back to the inherited nomalAnimationCurve; the tween uses local
        // rotation, otherwise the same way as rotateToSetup.
        AnimationCurve Curve = curve != null ? curve : nomalAnimationCurve;

        float rotateToStartTime = Time.time;
        float initRotate = obj.transform.localEulerAngles.z % 360;
        float moveRotate = Mathf.DeltaAngle(initRotate, resultRotate);

        if (duration != 0)
        {
            while ((Time.time - rotateToStartTime) <= duration)
            {
                float rotate = initRotate + moveRotate * Curve.Evaluate((Time.time - rotateToStartTime) / duration);

                obj.transform.localRotation = Quaternion.Euler(0, 0, rotate);

                yield return 0;
            }
        }


        obj.transform.localRotation = Quaternion.Euler(0, 0, resultRotate);
    }

    //関数で拡大
    public void scaleTo(GameObject obj, float resultScaleX, float resultScaleY, float duration)
    {
        StartCoroutine(scaleToSetup(obj, resultScaleX, resultScaleY, duration));
    }

    private IEnumerator scaleToSetup(GameObject obj, float resultScaleX, float resultScaleY, float duration)
    {
        float scaleToStartTime = Time.time;
        Vector3 initScale = obj.transform.localScale;
        // The target z scale is always 1, whatever the object's current z scale.
        Vector3 resultScale = new Vector3(resultScaleX, resultScaleY, 1);
        Vector3 moveScale = resultScale - initScale;

        if (duration != 0)
        {
            while ((Time.time - scaleToStartTime) <= duration)
            {
                // Stops the tween if the object was destroyed while it was running; the final
                // assignment is guarded the same way.
                if (obj == null)
                    break;

                obj.transform.localScale = initScale + moveScale * nomalAnimationCurve.Evaluate((Time.time - scaleToStartTime) / duration);

                yield return 0;
            }
        }

        if (obj != null)
        {
            obj.transform.localScale = resultScale;
        }
    }



    protected float random(float value)
    {
        return value * (Random.Range(0, 10001) / 10000f);
    }
}
