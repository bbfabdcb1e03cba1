/*
 * Moves one fly dot along its GroupDots' lit dots, starting at the first, and hands itself back to
 * the group's pool when the path ends or drops below two dots.
 */
using UnityEngine;

public class PathFlyDot : MonoBehaviour
{
	public GroupDots group;

	public float step;

	internal void SetToBegin()
	{
		step = 0f;

		if (group.listOn.Count > 0)
		{
			transform.localPosition = group.listOn[0].transform.localPosition;
		}

		GetComponent<UISprite>().color = group.flyColor;
	}

	private void Update()
	{
		step += Time.deltaTime * group.flySpeed;

		bool kill = false;
		if (group.listOn.Count >= 2)
		{
			// The integer part picks the segment and the fraction the position within it: step
			// 2.25 sits a quarter of the way from dot 2 to dot 3.
			int count = Mathf.FloorToInt(step);
			float lerp = step % 1f;

			if (count >= group.listOn.Count - 1)
			{
				kill = true;
			}
			else
			{
				Vector3 v1 = group.listOn[count].transform.localPosition;
				Vector3 v2 = group.listOn[count + 1].transform.localPosition;
				transform.localPosition = Vector3.Lerp(v1, v2, lerp);
			}
		}
		else
		{
			kill = true;
		}

		if (kill)
		{
			group.PoolFly(this);
		}
	}
}
