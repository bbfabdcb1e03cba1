/*
 * Animates a UITexture's mask from its render callback: Flash shows the object and arms a timer,
 * and each render picks a mask by the elapsed fraction of duration, hiding the object on the
 * render after the fraction reaches one.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class BlockFlash : MonoBehaviour
{
	public float duration = 0.25f;
	public Texture[] textures = new Texture[0];

	private UITexture uiTexture;
	public bool isFlash;
	public bool stamp;
	public float start;
	public float percent;

	private void Awake()
	{
		uiTexture = GetComponent<UITexture>();

		if (uiTexture.material == null)
		{
			enabled = false;
			return;
		}

		uiTexture.onRender += Set;
	}

	[ContextMenu("Flash")]
	public void Flash()
	{
		isFlash = true;
		stamp = false;
		percent = 0f;

		gameObject.SetActive(true);
	}

	private void Set(Material mat)
	{
		// Maps percent 0..1 onto mask indices 0..10: percent 0.5 gives floor(5.5) = 5, and percent
		// 1 gives 11, clamped to 10, so textures needs at least eleven entries.
		int index = (int)System.Math.Floor(percent * 11);
		index = Mathf.Min(index, 10);

		mat.SetTexture("_Mask", textures[index]);

		if (isFlash)
		{
			if (!stamp)
			{
				start = Time.time;
				stamp = true;
			}

			percent = Mathf.Clamp01((Time.time - start) / duration);
			isFlash = percent >= 0f && percent < 1f;
		}
		else
		{
			FlashEnd();
			percent = 0f;
		}

		mat.SetFloat("_t", percent);
	}

	private void FlashEnd()
	{
		isFlash = false;
		gameObject.SetActive(false);
	}
}
