/*
 * On wake, compares the screen's width-to-height ratio with a fixed UI ratio and, on any mismatch,
 * loads one border texture into all four side images.
 */
using UnityEngine;

public class BlackOutside : MonoBehaviour
{
	public Texture2D tex;
	public UITexture imgL;
	public UITexture imgR;
	public UITexture imgT;
	public UITexture imgB;

	// Use this for initialization
	void Awake()
	{
		float ui_ratio = 0.5633803f;
		float sc_ratio = (float)Screen.width / (float)Screen.height;

		if (!ui_ratio.Equals(sc_ratio))
		{
			tex = Resources.Load<Texture2D>("Textures/Out_Border");

			imgL.mainTexture = imgR.mainTexture = imgT.mainTexture = imgB.mainTexture = tex;
		}
	}
}
