/*
 * Lights a dot on each selected board cell and keeps a stream of pooled fly dots travelling along
 * the selection. Show records the lit dots in listOn and picks the fly colour from the first
 * block's type; Update spawns flies up to a count set by the selection length, at most one per
 * flyPeriod, and each fly returns itself through PoolFly, which decrements flyCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroupDots : MonoBehaviour
{
	[Header("Component")]
	public GameObject[,] map = new GameObject[7, 5];
	public List<GameObject> listOn = new List<GameObject>();
	public Stack<GameObject> flyPool = new Stack<GameObject>();
	public TweenAlpha tween;

	[Header("- 烏蠅 -")]
	public GameObject flyPrefab;
	public float flySpeedBase = 1f;
	public float flySpeed = 1f;
	public int flyCount;
	public float flyTime;
	public float flyPeriod = 0.1f;
	public Color flyColor = Color.white;

	/// <summary>
	/// 初始化
	/// </summary>
	public void Reset()
	{
		foreach (GameObject dot in map)
		{
			if (dot != null)
			{
				dot.SetActive(false);
			}
		}

		listOn.Clear();

		tween = NGUITools.AddMissingComponent<TweenAlpha>(gameObject);
		tween.from = 0.70f;
		tween.to = 1.00f;
		tween.style = UITweener.Style.PingPong;
		tween.duration = 0.50f;
		tween.enabled = false;
	}

	internal void Show(List<Block> list)
	{
		foreach (GameObject on in listOn)
		{
			on.SetActive(false);
		}

		listOn.Clear();

		// Fewer than two blocks disables the component, so Update stops spawning flies.
		enabled = list.Count >= 2;

		if (enabled)
		{
			foreach (Block b in list)
			{
				int x = (int)b._posInBoard.x;
				int y = (int)b._posInBoard.y;
				map[x, y].SetActive(true);

				listOn.Add(map[x, y]);
			}

			switch ((BlockType)list[0]._type)
			{
				case BlockType.COLOR_RED:
					flyColor = new Color32(190, 35, 20, 255);
					break;
				case BlockType.COLOR_BLUE:
					flyColor = new Color32(25, 105, 195, 255);
					break;
				case BlockType.COLOR_GREEN:
					flyColor = new Color32(35, 195, 0, 255);
					break;
				case BlockType.COLOR_YELLOW:
					flyColor = new Color32(230, 190, 0, 255);
					break;
				default:
					flyColor = Color.white;
					break;
			}
		}
	}

	private void Update()
	{
		int needNum = HowManyFly();

		// Speed grows 5% per needed fly: 3 lit dots need 4 flies, giving 1.05^4 ≈ 1.22 times the
		// base speed.
		flySpeed = flySpeedBase * Mathf.Pow(1.05f, needNum);

		if (flyCount < needNum)
		{
			if (Time.time - flyTime >= flyPeriod)
			{
				PathFlyDot fly = GetFly();
				fly.group = this;
				fly.SetToBegin();
				fly.gameObject.SetActive(true);

				flyCount++;
				flyTime = Time.time;
			}
		}
	}

	private int HowManyFly()
	{
		if (listOn.Count > 0)
		{
			int m = listOn.Count;
			// Adds one extra fly for every two dots after the first: 5 dots give 5 + 2 = 7.
			int n = Mathf.FloorToInt((m - 1) / 2f);
			return m + n;
		}

		return 0;
	}

	private PathFlyDot GetFly()
	{
		GameObject fly = null;
		if (flyPool.Count > 0)
		{
			fly = flyPool.Pop();
		}

		// A popped entry that compares null, such as a destroyed object, falls through to a new
		// instance.
		if (fly == null)
		{
			fly = Instantiate<GameObject>(flyPrefab);
			fly.transform.parent = transform;
			fly.transform.localScale = Vector3.one;
		}

		return fly.GetComponent<PathFlyDot>();
	}

	internal void PoolFly(PathFlyDot fly)
	{
		fly.gameObject.SetActive(false);
		flyPool.Push(fly.gameObject);

		flyCount--;
	}
}
