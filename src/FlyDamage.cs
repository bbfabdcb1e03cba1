/*
 * Floating damage or heal number: Show sizes the label, then fades it in while moving it up along
 * curves over half a second and holds for 0.3 seconds. When the base Update passes the deadline it
 * runs the overridden FadeOut, which fades alpha over 0.5 seconds and destroys the object.
 * Total-damage popups get full scale, a yellow gradient, optional critical or block effects and an
 * optional 0.2 second delay.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class FlyDamage : DamageDisplayer
{
    private const float durIn = 0.50f;
    private const float durWait = 0.30f;
    private const float durOut = 0.50f;
    private const float delayOnTotal = 0.20f;

    public Vector3 moveTo = Vector3.zero;
    public Vector3 scaleBase = Vector3.one;
    public Vector3 moveExtra = Vector3.zero;
    public float scaleExtra = 1f;

    public AnimationCurve curveMove;
    public AnimationCurve curveFadeIn;
    public AnimationCurve curveFadeOut;
    public bool isTotal;
    public bool shouldDelay;
    public bool isCritical;
    public bool isBlocked;
    public bool isShieldStore;
    public UISprite criticalEffect;
    public SkeletonAnimation blockEffect;

    protected override void Start()
    {
        base.Start();

        // Deadline length for ShowDamage calls made after Start: 0.3 s, or 0.55 s for totals.
        destroyAfter = durWait;

        if (isTotal)
        {
            destroyAfter += 0.25f;
        }

        if (criticalEffect != null)
        {
            criticalEffect.gameObject.SetActive(false);
        }
        if (blockEffect != null)
        {
            blockEffect.gameObject.SetActive(false);
        }
    }

    protected override IEnumerator Show()
    {
        label.overflowMethod = UILabel.Overflow.ResizeFreely;

        SetLabel();
        label.alpha = 0f;
        // The text is set while hidden, and the widget is sized only after one end-of-frame wait.
        yield return new WaitForEndOfFrame();
        label.MakePixelPerfect();
        label.MarkAsChanged();

        if (!justText)
        {
            // Damage is drawn at 0.7 and heals at 0.95 of scaleBase, both times scaleExtra; e.g.
            // scaleExtra 1.2 gives 0.84 for damage.
            float scale = 1f;
            if (!isHeal)
            {
                scale = 0.7f * scaleExtra;
            }
            else
            {
                scale = 0.95f * scaleExtra;
            }

            transform.localScale = scaleBase * scale;
        }

        // Total styling applies only when the config allows it, and replaces the scale chosen
        // above with plain scaleBase.
        if (Config.damageShowTotal && isTotal && !isHeal)
        {
            transform.localScale = scaleBase;

            label.color = new Color32(255, 255, 0, 255);
            if (!isShieldStore)
            {
                label.gradientBottom = new Color32(255, 170, 170, 255);
            }
            label.gradientTop = Color.white;
            label.applyGradient = true;
            label.alpha = 0f;

            if (isCritical && criticalEffect != null)
            {
                criticalEffect.gameObject.SetActive(true);
            }
            if (isBlocked && blockEffect != null)
            {
                blockEffect.gameObject.SetActive(true);
            }

            if (isShieldStore)
            {
                label.color = new Color32(73, 169, 236, 255);
            }

            if (shouldDelay)
            {
                // The deadline moves back by the same 0.2 s, so the fade-out does not start early.
                timeForceDestroy = Time.time + destroyAfter + delayOnTotal;
                yield return new WaitForSeconds(delayOnTotal);
            }
        }

        // Casting to Vector2 drops z; heals rise 15 to 34 units and unblocked damage 80 to 99
        // (integer Random.Range excludes its max), while blocked hits move only by moveExtra.
        moveTo = (Vector2)transform.localPosition;
        if (isHeal)
        {
            moveTo += Vector3.up * Random.Range(15, 35);
        }
        else if (!isBlocked)
        {
            moveTo += Vector3.up * Random.Range(80, 100);
        }
        moveTo += moveExtra;

        yield return StartCoroutine(step1(label));

        yield return new WaitForSeconds(durWait);
    }

    private IEnumerator step1(UILabel label)
    {
        Transform trans = label.transform;
        Vector3 va = (Vector2)trans.localPosition;
        Vector3 vb = moveTo;
        trans.localPosition = va;

        float start = Time.time;
        float end = start + durIn;
        float lerp;
        while (Time.time < end)
        {
            lerp = Mathf.InverseLerp(start, end, Time.time);
            label.alpha = curveFadeIn.Evaluate(lerp);
            trans.localPosition = Vector3.LerpUnclamped(va, vb, curveMove.Evaluate(lerp));
            yield return eof;
        }

        label.alpha = 1f;
        transform.localPosition = vb;
    }

    private IEnumerator step2(UILabel label)
    {
        float start = Time.time;
        float end = start + durOut;
        float lerp;
        while (Time.time < end)
        {
            lerp = Mathf.InverseLerp(start, end, Time.time);
            label.alpha = 1f - curveFadeOut.Evaluate(lerp);
            yield return eof;
        }
    }

    /// <summary>
    /// The base's fallback destroy, one second past the deadline, comes after this 0.5 s fade.
    /// </summary>
    protected override IEnumerator FadeOut()
    {
        yield return StartCoroutine(step2(label));
        Destroy(gameObject);
    }
}
