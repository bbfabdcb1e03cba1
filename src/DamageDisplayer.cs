/*
 * Base for floating combat text on a UILabel: each Show call sets the text, pushes back a destroy
 * deadline and restarts the subclass's Show coroutine, stopping the one started before. Update
 * watches that deadline; once it passes, it stops all coroutines and fades the label out, with a
 * destroy one second past the deadline as a fallback.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UILabel))]
public abstract class DamageDisplayer : MonoBehaviour
{
    public UILabel label;
    public bool isHeal;
    public int displayDamage;
    public string displayText = string.Empty;
    public bool justText;
    public float destroyAfter = 1f;

    protected Coroutine last;
    public float timeForceDestroy;
    public bool destroying;
    protected readonly WaitForEndOfFrame eof = new WaitForEndOfFrame();
    protected abstract IEnumerator Show();

    protected virtual void Start()
    {


    }

    /// <summary>
    /// Two phases keyed on destroying: before the deadline it only waits, and after it the fade
    /// gets one second before the object is destroyed regardless.
    /// </summary>
    protected virtual void Update()
    {
        if (!destroying)
        {
            if (Time.time >= timeForceDestroy)
            {
                destroying = true;

                StopAllCoroutines();
                StartCoroutine(FadeOut());
            }
        }
        else
        {
            if (Time.time - timeForceDestroy >= 1f)
            {
                Destroy(gameObject);
            }
        }
    }

    public virtual void ShowDamage(int damage)
    {
        // Damage adds into displayDamage, so repeated hits on one displayer show a running total,
        // e.g. 30 then 45 shows 75; a negative value marks it as a heal.
        isHeal = damage < 0;

        displayDamage += damage;
        displayText = displayDamage.ToString();

        timeForceDestroy = Time.time + destroyAfter;
        if (last != null)
        {
            StopCoroutine(last);
        }

        last = StartCoroutine(Show());
    }

    public virtual void ShowHeal(int heal)
    {
        isHeal = true;
        // Heals accumulate as absolute values and show with a plus sign: heal -20 then 10 shows
        // +30.
        displayDamage += Mathf.Abs(heal);

        displayText = "+" + Mathf.Abs(displayDamage);

        destroyAfter = 1.25f;
        timeForceDestroy = Time.time + destroyAfter;
        if (last != null)
        {
            StopCoroutine(last);
        }

        last = StartCoroutine(Show());
    }

    public virtual void ShowBlock()
    {
        displayText = "";

        destroyAfter = 0.3f;
        timeForceDestroy = Time.time + destroyAfter;
        if (last != null)
        {
            StopCoroutine(last);
        }

        last = StartCoroutine(Show());
    }

    public virtual void ShowBuff(string desc)
    {
        label = GetComponent<UILabel>();
        label.trueTypeFont = AssetsManager.GetFontFromCache("MElleHK-Medium");
        label.fontSize = 20;

        // Depth is raised to at least 20 and never lowered.
        if (label.depth < 20)
        {
            label.depth = 20;
        }

        justText = true;

        displayText = desc;

        destroyAfter = 2f;
        timeForceDestroy = Time.time + destroyAfter;
        if (last != null)
        {
            StopCoroutine(last);
        }

        last = StartCoroutine(Show());
    }

    protected virtual void SetLabel()
    {
        label = GetComponent<UILabel>();
        label.alpha = 1f;
        label.color = isHeal ? Color.green : Color.white;
        label.text = displayText;
    }

    protected virtual IEnumerator FadeOut()
    {
        float start = Time.time;
        float end = start + 0.3f;
        float lerp;
        while (Time.time < end)
        {
            lerp = Mathf.InverseLerp(start, end, Time.time);
            label.alpha = 1f - lerp;

            yield return eof;
        }

        Destroy(gameObject);
    }
}
