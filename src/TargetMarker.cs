/*
 * Marker that follows a pet and hides itself by alpha during a god cut scene or outside the listed
 * play states. Toggle flips the active state through On, which needs core and pet and moves the
 * marker onto the UI layer, or Off; each reports whether the marker ended up on.
 */
using UnityEngine;

public class TargetMarker : MonoBehaviour
{
	public CoreGameSystem core;
	public Pet pet;
	public UIWidget widget;
	public UILabel uiOrder;
	public int order;

	private void Update()
	{
		bool shouldShow = true;

		shouldShow &= !core.godCutScene;
		shouldShow &= (core._gameState == GameState.GAME_PLAYING ||
			core._gameState == GameState.GAME_DESTROYING_BLOCK ||
			core._gameState == GameState.GAME_SELECTING_SKILL ||
			core._gameState == GameState.GAME_SELECT_BLOCK ||
			core._gameState == GameState.GAME_SWAP_BLOCK);

		widget.alpha = (shouldShow) ? 1 : 0;

		transform.position = pet.transform.position;
		transform.localPosition += new Vector3(0f, 0f, -50f);
	}

	public bool Toggle()
	{
		bool toON = !gameObject.activeInHierarchy;
		if (toON)
		{
			toON = On();
		}
		else
		{
			toON = Off();
		}

		return toON;
	}

	public bool On()
	{
		if (core != null && pet != null)
		{
			gameObject.SetActive(true);

			uiOrder.gameObject.SetActive(Config.battleMultiTargeting);

			int layer = LayerMask.NameToLayer("UI");
			gameObject.layer = layer;
			NGUITools.SetChildLayer(transform, layer);
			return true;
		}

		return false;
	}

	public bool Off()
	{
		gameObject.SetActive(false);

		return false;
	}

	public void SetOrder(int i)
	{
		order = i;
		// order is zero-based and the label shows it one-based, so order 0 reads 1.
		uiOrder.text = (i + 1).ToString();
	}
}
