/*
 * Runs coroutine-driven tweens on the MonoBehaviour: alpha fades for CanvasGroups and
 * SpriteRenderers, sprite colour shifts, audio volume fades, and moves, scales and rotations of a
 * transform. Each public method only starts a coroutine on this component. So a tween ends when
 * this component's object is destroyed or deactivated, not when its target is. Every tween
 * measures elapsed time from Time.time, maps it through an AnimationCurve, and interpolates from a
 * start value to an end value each frame. The curve is the linear field unless one is passed.
 * After the loop, most tweens write the exact end value, since the last frame rarely lands on the
 * duration.
 */
using System.Collections;
using System.Collections.Generic; 
using UnityEngine;
using UnityEngine.UI;

public class publicAction : MonoBehaviour {
 
    /// <summary>
    /// This is the identity curve from (0,0) to (1,1), so Evaluate(t) returns t and the default
    /// tweens progress at a constant rate. For example, halfway through the duration they are
    /// halfway to the end value.
    /// </summary>
    protected AnimationCurve nomalAnimationCurve = AnimationCurve.Linear(0, 0, 1, 1);//線形

    //白色表示をフェードアウトさせる
    public void startWhite(float duration = 1) {
        // Builds the overlay on the fly. An Image added with no sprite draws as a plain white
        // rectangle, so with alpha 1 the area starts fully white.
        RectTransform img = new GameObject().AddComponent<RectTransform>();
        CanvasGroup imgCanvasGroup = img.gameObject.AddComponent<CanvasGroup>();
        imgCanvasGroup.alpha = 1f;
        // Parenting to this object's RectTransform needs this component to sit on a UI object.
        // SetAsLastSibling below then draws the overlay above every sibling.
        img.SetParent(GetComponent<RectTransform>());
        img.localScale = Vector2.one;
        img.sizeDelta = new Vector2(1920f, 1080f);
        img.localPosition = Vector2.zero;
        img.gameObject.AddComponent<Image>();
        img.SetAsLastSibling();
        // Fades from 1 to 0 and destroys the overlay when done, so nothing is left behind after
        // the flash.
        fade(img.gameObject, 1f, 0f, duration, true);
    }
    /// <summary>
    /// Returns an unparented 1920x1080 white Image that already has a CanvasGroup. The caller must
    /// parent it under a canvas before it shows, and can fade it with fade.
    /// </summary>
    public RectTransform newImage() {
        RectTransform img = new GameObject().AddComponent<RectTransform>();
        img.gameObject.AddComponent<CanvasGroup>();
        img.localScale = Vector2.one;
        img.sizeDelta = new Vector2(1920f, 1080f);
        img.localPosition = Vector2.zero;
        img.gameObject.AddComponent<Image>();
        return (img);
    }
    /// <summary>
    /// No Coroutine handle is returned, unlike fadeSprite, so callers cannot yield on this fade or
    /// stop it individually.
    /// </summary>
    public void fade(GameObject obj, float startAlpha, float resultAlpha, float duration, bool destroy = false) {
        StartCoroutine(fadeSetup(obj, startAlpha, resultAlpha, duration, destroy));
    }
    IEnumerator fadeSetup(GameObject obj, float startAlpha, float resultAlpha, float duration, bool destroy) {
        // Adds a CanvasGroup when one is missing, so any UI object can be faded, not only those
        // built by newImage.
        if (obj.GetComponent<CanvasGroup>() == null) {
            obj.AddComponent<CanvasGroup>();
        }
        float fadeStartTime = Time.time;
        CanvasGroup imgCanvasGroup = obj.GetComponent<CanvasGroup>();
        // Passing -1 as startAlpha means continue from the group's current alpha, so a new fade
        // can pick up where another left off.
        startAlpha = (startAlpha != -1) ? startAlpha : imgCanvasGroup.alpha;
        float moveAlpha = resultAlpha - startAlpha;
        // A zero duration skips the loop, and with it the division by duration, and jumps straight
        // to resultAlpha.
        if (duration != 0) {
            while (Time.time - fadeStartTime <= duration) {
                // Example: startAlpha 1, resultAlpha 0 and duration 2. At 0.5 s elapsed the curve
                // gets 0.25, giving 1 + (-1)(0.25) = 0.75. Time.time is scaled time, so the fade
                // freezes while Time.timeScale is 0.
                imgCanvasGroup.alpha = startAlpha + moveAlpha * nomalAnimationCurve.Evaluate((Time.time - fadeStartTime) / duration);
                yield return 0;
            }
        }
        // The loop can end slightly short of the target, so the exact value is set here before the
        // optional Destroy.
        imgCanvasGroup.alpha = resultAlpha;
        if (destroy) {
            Destroy(obj);
        }
    }
	
    /// <summary>
    /// Returns the Coroutine so callers can yield on it or stop it.
    /// </summary>
    public Coroutine fadeSprite(GameObject obj, float startAlpha, float resultAlpha, float duration, bool destroy = false) {
        return StartCoroutine(fadeSpriteSetup(obj, startAlpha, resultAlpha, duration, destroy));
    }
    IEnumerator fadeSpriteSetup(GameObject obj, float startAlpha, float resultAlpha, float duration, bool destroy) {
        // Unlike fade, no component is added here, so obj must already carry a SpriteRenderer.
        SpriteRenderer spr = obj.GetComponent<SpriteRenderer>();
        // -1 again means start from the sprite's current alpha. The RGB channels are kept from
        // initColor and only alpha changes.
        startAlpha = (startAlpha != -1) ? startAlpha : spr.color.a;
        float fadeStartTime = Time.time;
        float moveAlpha = resultAlpha - startAlpha;
        Color initColor = spr.color;
        if (duration != 0) {
            while (Time.time - fadeStartTime <= duration) {
                // Unity's overloaded null check turns true once obj is destroyed mid-fade. The
                // loop then stops and the final write below is skipped.
                if (obj == null) {
                    break;
                }
                initColor.a = startAlpha + moveAlpha * nomalAnimationCurve.Evaluate((Time.time - fadeStartTime) / duration);
                spr.color = initColor;
                yield return 0;
            }
        }
        if (obj != null) {
            initColor.a = resultAlpha;
            spr.color = initColor;
            if (destroy) {
                Destroy(spr.gameObject);
            }
        }
    }
    public void coloration(GameObject obj, int r, int g, int b, int a, float duration) {
        StartCoroutine(colorationSetup(obj, r, g, b, a, duration));
    }
    /// <summary>
    /// Colour channels arrive as 0 to 255 and are tweened as floats from the sprite's current
    /// colour.
    /// </summary>
    IEnumerator colorationSetup(GameObject obj, int r, int g, int b, int a, float duration) {
        SpriteRenderer spr = obj.GetComponent<SpriteRenderer>();
        float colorationStartTime = Time.time;
        Color initColor = spr.color;
        float[] initArray = { initColor.r, initColor.g, initColor.b, initColor.a };
        // Example: 206 becomes 206/255, about 0.808.
        float[] resultArray = { r/255.0f, g/255.0f, b/255.0f, a/255.0f };
        float[] moveArray = new float[4];
        for(int i = 0; i < moveArray.Length; i++) {
            // This is the per-channel distance, negative when a channel falls. For example, alpha
            // going from 1 to 0 gives -1.
            moveArray[i] = resultArray[i] - initArray[i];
        }
        if (duration != 0) {
            while (Time.time - colorationStartTime <= duration) {
                if (obj == null) {
                    break;
                }
                float[] currentArray = new float[4];
                for(int j = 0; j < currentArray.Length; j++) {
                    // All four channels use the same curve sample, so they reach their targets
                    // together.
                    currentArray[j] = initArray[j] + moveArray[j] * nomalAnimationCurve.Evaluate((Time.time - colorationStartTime) / duration);
                }
                spr.color = new Color(currentArray[0],currentArray[1],currentArray[2],currentArray[3]);
                yield return 0;
            }
        }
        if (obj != null) {
            spr.color = new Color(resultArray[0],resultArray[1],resultArray[2],resultArray[3]);
        }
    }
	
    public void fadeAudio(AudioSource aud, float startValume, float resultValume, float duration, AudioClip next = null) {
        // Overload resolution picks the AudioSource version of fadeSetup.
        StartCoroutine(fadeSetup(aud, startValume, resultValume, duration, next));
    }
    IEnumerator fadeSetup(AudioSource aud, float startVolume, float resultVolume, float duration, AudioClip next) {
        float fadeStartTime = Time.time;
        // Unlike the alpha fade, there is no -1 shortcut. The first frame evaluates the curve at 0
        // and sets the volume to startVolume outright.
        float moveVolume = resultVolume - startVolume;
        if (duration != 0) {
            while (Time.time - fadeStartTime <= duration) {
                aud.volume = startVolume + moveVolume * nomalAnimationCurve.Evaluate((Time.time - fadeStartTime) / duration);
                yield return 0;
            }
        }
        aud.volume = resultVolume;
        // An AudioClip tests false when null, so a clip is swapped in and played only when one is
        // given, and it plays at resultVolume.
        if(next) {
            aud.clip = next;
            aud.Play();
        }
    }
	
    public void bgmFade(AudioSource aud, float duration, AudioClip nextClip = null, bool reVolume = true) {
        StartCoroutine(bgmFadeSetup(aud, duration, nextClip, reVolume));
    }
    /// <summary>
    /// Fades the current volume to silence, then stops playback. reVolume restores the original
    /// level, so a following clip plays at it.
    /// </summary>
    IEnumerator bgmFadeSetup(AudioSource aud, float duration, AudioClip nextClip, bool reVolume) {
        AudioSource bgmPlayer = aud;
        float startVolume = bgmPlayer.volume;
        float fadeStartTime = Time.time;
        while(Time.time - fadeStartTime <= duration) {
            // Subtracts the curve's share of startVolume. For example, volume 0.8 at mid-fade
            // gives 0.8 - 0.8(0.5) = 0.4.
            bgmPlayer.volume = startVolume - startVolume * nomalAnimationCurve.Evaluate((Time.time - fadeStartTime) / duration);
            yield return 0;
        }
        bgmPlayer.Stop();
        // With reVolume false the source stays at 0, so a nextClip played below is silent until
        // something raises the volume.
        bgmPlayer.volume = (!reVolume) ? 0 : startVolume;
        if(nextClip) {
            bgmPlayer.clip = nextClip;
            bgmPlayer.Play();
        }
    }
	
    public void moveTo(GameObject obj, float resultPositionX, float resultPositionY, float duration, bool destroy = false, AnimationCurve curve = null) {
        StartCoroutine(moveToSetup(obj, resultPositionX, resultPositionY, duration, destroy,curve));
    }
    IEnumerator moveToSetup(GameObject obj, float resultPositionX, float resultPositionY, float duration, bool destroy, AnimationCurve curve) {
        // A caller-supplied curve replaces the linear default, for example for easing or
        // overshoot.
        AnimationCurve Curve = (curve != null) ? curve : nomalAnimationCurve;
        float moveToStartTime = Time.time;
        float initPositionX = obj.transform.localPosition.x;
        float initPositionY = obj.transform.localPosition.y;
        float movePositionX = resultPositionX - initPositionX;
        float movePositionY = resultPositionY - initPositionY;
        // Writing this Vector2 back to localPosition converts it to a Vector3 with z 0, so local z
        // is reset.
        Vector2 position = obj.transform.localPosition;
        if (duration != 0) {
            while (Time.time - moveToStartTime <= duration) {
                position.x = initPositionX + movePositionX * Curve.Evaluate((Time.time - moveToStartTime) / duration);
                // Both axes take the same curve fraction, so obj moves along the straight line to
                // the target and the curve shapes only its pace.
                position.y = initPositionY + movePositionY * Curve.Evaluate((Time.time - moveToStartTime) / duration);
                obj.transform.localPosition = position;
                yield return 0;
            }
        }
        position.x = resultPositionX;
        position.y = resultPositionY;
        obj.transform.localPosition = position;
        if (destroy) {
            Destroy(obj);
        }
    }
	
    public void moveBy(GameObject obj, float movePositionX, float movePositionY, float duration, AnimationCurve curve = null) {
        StartCoroutine(moveBySetup(obj, movePositionX, movePositionY, duration,curve));
    }
    IEnumerator moveBySetup(GameObject obj, float movePositionX, float movePositionY, float duration, AnimationCurve curve) {
        // A null or destroyed obj makes the coroutine end at once without moving anything.
        if (obj) {
            AnimationCurve Curve = (curve != null) ? curve : nomalAnimationCurve;
            float moveByStartTime = Time.time;
            float initPositionX = obj.transform.localPosition.x;
            float initPositionY = obj.transform.localPosition.y;
            Vector2 position = obj.transform.localPosition;
            if (duration != 0) {
                while (Time.time - moveByStartTime <= duration) {
                    position.x = initPositionX + movePositionX * Curve.Evaluate((Time.time - moveByStartTime) / duration);
                    position.y = initPositionY + movePositionY * Curve.Evaluate((Time.time - moveByStartTime) / duration);
                    obj.transform.localPosition = position;
                    yield return 0;
                }
            }
            // Ends at the start position plus the offset. A +0.008 call followed by a -0.008 call
            // therefore ends where it began.
            position.x = initPositionX + movePositionX;
            position.y = initPositionY + movePositionY;
            obj.transform.localPosition = position;
        }
    }
	
    public void scaleTo(GameObject obj, float resultScaleX, float resultScaleY, float duration, AnimationCurve curve = null) {
        StartCoroutine(scaleToSetup(obj, resultScaleX, resultScaleY, duration, curve));
    }
    IEnumerator scaleToSetup(GameObject obj, float resultScaleX, float resultScaleY, float duration, AnimationCurve curve) {
        AnimationCurve Curve = (curve != null) ? curve : nomalAnimationCurve;
        float scaleToStartTime = Time.time;
        Vector3 initScale = obj.transform.localScale;
        // Z scale is set to 1; only x and y come from the caller.
        Vector3 resultScale = new Vector3(resultScaleX, resultScaleY, 1);
        // Vector3 subtraction gives the per-axis distance. For example, (1,1,1) to (2,0.5,1) gives
        // (1,-0.5,0).
        Vector3 moveScale = resultScale - initScale;
        if (duration != 0) {
            while (Time.time - scaleToStartTime <= duration) {
                if ( obj == null) {
                    break;
                }
                obj.transform.localScale = initScale + moveScale * Curve.Evaluate((Time.time - scaleToStartTime) / duration);
                yield return 0;
            }
        }
        if (obj != null) {
            obj.transform.localScale = resultScale;
        }
    }
	
    public void rotateTo(GameObject obj, float resultRotate, float duration, AnimationCurve curve = null) {
        StartCoroutine(rotateToSetup(obj, resultRotate, duration, curve));
    }
    IEnumerator rotateToSetup(GameObject obj, float resultRotate, float duration, AnimationCurve curve) {
        AnimationCurve Curve = (curve != null) ? curve : nomalAnimationCurve;
        float rotateToStartTime = Time.time;
        float initRotate = obj.transform.localEulerAngles.z;
        // DeltaAngle takes the shortest way round: from 350 to 10 it gives +20, not -340.
        float moveRotate = Mathf.DeltaAngle(initRotate, resultRotate);
        if (duration != 0) {
            while (Time.time - rotateToStartTime <= duration) {
                float rotate = initRotate + moveRotate * Curve.Evaluate((Time.time - rotateToStartTime) / duration);
                obj.transform.localRotation = Quaternion.Euler(0, 0, rotate);
                yield return 0;
            }
        }
        // Snaps to resultRotate itself, which equals initRotate + moveRotate up to a multiple of
        // 360.
        obj.transform.localRotation = Quaternion.Euler(0, 0, resultRotate);
    }
	
    /// <summary>
    /// A relative spin with no shortest-path wrap, so 720 makes two full turns.
    /// </summary>
    public Coroutine rotateBy(GameObject obj, float moveRotate, float duration, bool loop = false, AnimationCurve curve = null) {
        return StartCoroutine(rotateBySetup(obj, moveRotate, duration, loop, curve));
    }
    IEnumerator rotateBySetup(GameObject obj, float moveRotate, float duration, bool loop, AnimationCurve curve) {
        if (obj) {
            AnimationCurve Curve = (curve != null) ? curve : nomalAnimationCurve;
            // With loop set, the same rotation starts again from the angle just reached, in this
            // same coroutine, so the handle rotateBy returns stops it.
            do {
                float rotateByStartTime = Time.time;
                // Each pass re-reads the angle, so looping rotations accumulate. For example, 90
                // per pass gives 90, 180, 270.
                float initRotate = obj.transform.localEulerAngles.z;
                if (duration != 0) {
                    while (Time.time - rotateByStartTime <= duration) {
                        float rotate = initRotate + moveRotate * Curve.Evaluate((Time.time - rotateByStartTime) / duration);
                        obj.transform.localRotation = Quaternion.Euler(0, 0, rotate);
                        yield return 0;
                    }
                }
                float resultRotate = initRotate + moveRotate;
                obj.transform.localRotation = Quaternion.Euler(0, 0, resultRotate);
            } while (loop && obj);
        }
    }

    public void push(string text, int unixtime, int unique_id)
    {
        // Hands the notification to a Java class through Unity's Android bridge, passing text,
        // unixtime and unique_id in that order. AndroidJavaObject works only on Android builds.
        AndroidJavaObject localNotification = new AndroidJavaObject("com.example.localNotification");

        if (localNotification != null)
        {
            localNotification.Call("sendNotification",text,unixtime,unique_id);
        }
    }

    // 通知をキャンセル
    public void cancelPush()
    {
        AndroidJavaObject localNotification = new AndroidJavaObject("com.example.localNotification");
        // Passes a fixed id to cancelNotification rather than one supplied by the caller.
        localNotification.Call("cancelNotification", 12071207);
    }
}
