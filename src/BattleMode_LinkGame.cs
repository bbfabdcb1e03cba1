using UnityEngine;

/// <summary>
/// The link battle mode; its explanation popup tells it when it has been closed.
/// </summary>
public class BattleMode_LinkGame : MonoBehaviour
{
	public bool showingGameExplain;

	public void HideGameExplain()
	{
		showingGameExplain = false;
	}
}
