/*
 * Tutorial popup that pages through images: Start lists tutor_p*.png files from the persistent
 * battle/explain folder, or a fixed list of eleven names when the folder is missing, creates one
 * indicator dot per file and shows the first page. Next and Prev move the index, clamping or
 * wrapping per allowLoop, and Set loads each page once into a cache. Closing destroys the cached
 * textures before the base close runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GuidePopup : PopupPageContainer
{
	public BattleMode_LinkGame core;
	public UIButton btnNext;
	public UIButton btnPrev;
	public UITexture content;
	public UIGrid dotsGrid;
	public GameObject dotPrefab;
	public List<UISprite> dots = new List<UISprite>();
	public List<string> files = new List<string>();
	public int contentLength;
	public int contentIndex;
	public bool allowLoop;
	private Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();

	protected override void Start()
	{
		TitleLabel.text = "遊戲說明";

		Reorder(200);

		base.Start();

		DirectoryInfo info = new DirectoryInfo(Config.PersistentAssetsDirectory + "/battle/explain");
		if (info.Exists)
		{
			FileInfo[] fileinfo = info.GetFiles("tutor_p*.png");
			files.Clear();
			foreach (FileInfo fi in fileinfo)
			{
				files.Add(fi.Name);

				GameObject obj = Instantiate<GameObject>(dotPrefab);
				obj.transform.parent = dotsGrid.transform;
				obj.transform.Reset();
				obj.name = fi.Name;
				obj.SetActive(true);
				dots.Add(NGUITools.AddMissingComponent<UISprite>(obj));
			}

            // CompareTo is culture-aware, so tutor_pa10 and tutor_pa11 sort after tutor_p9; the
            // dots were created before this sort, in directory order.
            files.Sort((string x, string y) =>
            {
                return x.CompareTo(y);
            });

			dotsGrid.repositionNow = true;

			contentLength = files.Count;

			Set(0);
		}
		else
		{
			files.Clear();
			files.Add("tutor_p1.png");
			files.Add("tutor_p2.png");
			files.Add("tutor_p3.png");
			files.Add("tutor_p4.png");
			files.Add("tutor_p5.png");
			files.Add("tutor_p6.png");
			files.Add("tutor_p7.png");
			files.Add("tutor_p8.png");
			files.Add("tutor_p9.png");
			files.Add("tutor_pa10.png");
			files.Add("tutor_pa11.png");

			foreach (string s in files)
			{
				GameObject obj = Instantiate<GameObject>(dotPrefab);
				obj.transform.parent = dotsGrid.transform;
				obj.transform.Reset();
				obj.name = s;
				obj.SetActive(true);
				dots.Add(NGUITools.AddMissingComponent<UISprite>(obj));
			}

            files.Sort((string x, string y) =>
            {
                return x.CompareTo(y);
            });

			dotsGrid.repositionNow = true;

			contentLength = files.Count;

			Set(0);
		}
	}

	[ContextMenu("Next")]
	public void OnClick_Next()
	{
		contentIndex++;

		// With looping, passing the end returns to 0; without it the index is reduced modulo the
		// length, e.g. 11 of 11 becomes 0.
		if (contentIndex >= contentLength)
		{
			if (allowLoop)
			{
				contentIndex = 0;
			}
			else
			{
				contentIndex %= contentLength;
			}
		}

		Set(contentIndex);
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
	}

	[ContextMenu("Prev")]
	public void OnClick_Prev()
	{
		contentIndex--;

		// Going below zero wraps to the last page with looping, or stays at 0 without.
		if (contentIndex < 0)
		{
			if (allowLoop)
			{
				contentIndex = contentLength - 1;
			}
			else
			{
				contentIndex = 0;
			}
		}

		Set(contentIndex);
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
	}

	public void Set(int index)
	{
		if (index >= 0 && index < files.Count)
		{
            string path = files[index];
            Texture2D tex = null;
            // Cached textures are reused; a missing entry, or a cached texture that compares null,
            // triggers a load from the document path.
            if(cache.ContainsKey(path))
            {
                tex = cache[path];
            }

            if(tex == null)
            {
                tex = AssetsManager.CreateTextureFromDocumentPath("/battle/explain/" + files[index], TextureWrapMode.Clamp, FilterMode.Bilinear, 4);
            }
			if (tex != null)
			{
				Set(tex);
                cache[path] = tex;
				// contentIndex follows only a successful load, but the dots below still highlight
				// the requested index.
				contentIndex = index;
			}
		}

		for (int i = 0; i < dots.Count; i++)
		{
			dots[i].spriteName = (i == index) ? "Dot_On" : "Dot_Off";
		}

		// Without looping, Next is disabled on the last page and Prev on the first.
		btnNext.isEnabled = allowLoop || contentIndex < contentLength - 1;
		btnPrev.isEnabled = allowLoop || contentIndex > 0;
	}

	public void Set(Texture2D tex)
	{
		if (tex != null)
		{
			content.mainTexture = tex;
		}
	}

	protected override IEnumerator closePopup(bool destroy = true)
	{
		if (core != null)
		{
			core.HideGameExplain();
		}

		// Destruction is scheduled 0.2 s ahead, and base.closePopup later receives false for
		// destroy; each cached texture is destroyed explicitly before UnloadUnusedAssets.
		Destroy(gameObject, 0.2f);

		foreach(KeyValuePair<string, Texture2D> o in cache)
        {
			if(o.Value != null)
            {
				Destroy(o.Value);
            }
        }
		cache.Clear();
        files.Clear();

		Resources.UnloadUnusedAssets();
		yield return new WaitForEndOfFrame();

		yield return StartCoroutine(base.closePopup(false));
	}
}
