/*
 * Plays a position tween and an alpha tween on this object. Once TweenComplete is called, it
 * blinks flashObj on and off at the intervals in flashTime. TweenOn starts the tweens from a clean
 * flash state, TweenOff rewinds them and hides the object, and Update drives the blink using
 * unscaled real time.
 */
using UnityEngine;

[RequireComponent(typeof(TweenPosition))]
[RequireComponent(typeof(TweenAlpha))]

public class TweenSprite : MonoBehaviour
{
    public GameObject flashObj;

    public float[] flashTime;

    public bool isStartActive;

    TweenPosition tweenPosition;
    TweenAlpha tweenAlpha;

    int flashIndex = 0;

    bool isFlashActive = false;

    float currentTime = 0f;
    float realTime = 0f;

    bool isLoadComplete = false;

    public bool CheckLoadComplete
    {
        get { return isLoadComplete; }
    }

    public float GetTweenCompleteTime
    {
        get
        {
            float result = 0f;

            // Returns the longer of the two tween durations, counting a missing tween as 0; for
            // example, alpha 0.3 and position 0.5 give 0.5.
            result = Mathf.Max(tweenAlpha != null ? tweenAlpha.duration : 0f, tweenPosition != null ? tweenPosition.duration : 0f);

            return result;
        }
    }

    void Awake()
    {
        if (flashObj != null)
        {
            flashObj.SetActive(false);
        }

        tweenPosition = gameObject.GetComponent<TweenPosition>();
        tweenAlpha = gameObject.GetComponent<TweenAlpha>();

        gameObject.SetActive(isStartActive);

        // This is set last in Awake, so CheckLoadComplete reports true only after the tweens are
        // cached and the start state is applied.
        isLoadComplete = true;
    }

    void Update()
    {
        if (isFlashActive)
        {
            // realTime holds the timestamp from the previous frame, so this gives the seconds
            // elapsed since then, independent of Time.timeScale.
            realTime = Time.realtimeSinceStartup - realTime;
            currentTime += realTime;
            // Each entry is the wait before the next toggle; with flashTime {0.2, 0.5} the flash
            // turns on after 0.2 s, off 0.5 s later, and then the cycle repeats from index 0.
            if (currentTime >= flashTime[flashIndex])
            {
                flashObj.SetActive(!flashObj.activeInHierarchy);

                ++flashIndex;
                if (flashIndex.Equals(flashTime.Length))
                {
                    flashIndex = 0;
                }

                currentTime = 0f;
            }
            realTime = Time.realtimeSinceStartup;
        }
    }

    public void TweenOn()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (flashObj != null && flashObj.activeSelf)
        {
            flashObj.SetActive(false);
        }

        flashIndex = 0;
        isFlashActive = false;

        if (tweenPosition != null)
        {
            tweenPosition.PlayForward();
        }
        if (tweenAlpha != null)
        {
            tweenAlpha.PlayForward();
        }
    }

    public void TweenOff()
    {
        if (flashObj != null && flashObj.activeSelf)
        {
            flashObj.SetActive(false);
        }

        flashIndex = 0;
        isFlashActive = false;

        if (tweenPosition != null)
        {
            tweenPosition.ResetToBeginning();
        }
        if (tweenAlpha != null)
        {
            tweenAlpha.ResetToBeginning();
        }

        gameObject.SetActive(false);
    }

    public void TweenComplete()
    {
        if (flashObj == null)
        {
            return;
        }

        // The blink needs at least one interval, because Update indexes flashTime without a check
        // of its own.
        if (flashTime == null || flashTime.Length.Equals(0))
        {
            return;
        }

        flashIndex = 0;
        flashObj.SetActive(false);

        // Seeds the timestamp so the first Update measures elapsed time from this call.
        realTime = Time.realtimeSinceStartup;

        isFlashActive = true;
    }

    void OnDestroy()
    {
        flashObj = null;
        flashTime = null;

        tweenPosition = null;
        tweenAlpha = null;
    }
}
