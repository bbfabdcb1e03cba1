/*
 * Plays the fever damage popup as three chained coroutines: scale from 0.5 to 0.65 over half a
 * second, hold for 0.75 seconds, then fade alpha to zero over 0.25 seconds. When the chain
 * finishes it clears the pet's damageDisplay field and destroys itself; each hit also adds its raw
 * value to final.
 */
using System.Collections;
using UnityEngine;

public class FeverDamage : DamageDisplayer
{
    private const float scaleFrom = 0.5f;
    private const float scaleTo = 0.65f;
    private const float scaleDur = 0.50f;
    private const float holdDur = 0.75f;
    private const float fadeDur = 0.25f;

    public Pet pet;
    public AnimationCurve curveScale;
    public AnimationCurve curveFade;
    public float final;

    public override void ShowDamage(int damage)
    {
        base.ShowDamage(damage);
        final += damage;
    }

    protected override IEnumerator Show()
    {
        SetLabel();
        yield return StartCoroutine(step1(label.transform));
        yield return StartCoroutine(step2());
        yield return StartCoroutine(step3(label));

        // Cleared before Destroy so the pet's field no longer refers to this object once it is
        // gone.
        pet.damageDisplay = null;

        Destroy(gameObject);
        yield break;
    }

    private IEnumerator step1(Transform trans)
    {
        Vector3 sa = new Vector3(scaleFrom, scaleFrom, 1f);
        Vector3 sb = new Vector3(scaleTo, scaleTo, 1f);

        trans.localScale = sa;

        float start = Time.time;
        float end = start + scaleDur;
        float lerp;
        while (Time.time < end)
        {
            lerp = Mathf.InverseLerp(start, end, Time.time);
            // The curve reshapes linear time, and LerpUnclamped lets curve values above 1
            // overshoot 0.65; after the loop the scale is snapped to exactly sb.
            lerp = curveScale.Evaluate(lerp);

            trans.localScale = Vector3.LerpUnclamped(sa, sb, lerp);

            yield return eof;
        }

        trans.localScale = sb;
    }

    private IEnumerator step2()
    {
        yield return new WaitForSeconds(holdDur);
    }

    private IEnumerator step3(UILabel label)
    {
        float start = Time.time;
        float end = start + fadeDur;
        float lerp;

        while (Time.time < end)
        {
            lerp = Mathf.InverseLerp(start, end, Time.time);
            lerp = curveFade.Evaluate(lerp);

            label.alpha = Mathf.Lerp(1f, 0f, lerp);

            yield return eof;
        }

        label.alpha = 0f;
    }
}
