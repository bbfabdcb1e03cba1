using UnityEngine;

/// <summary>
/// A pet in battle; it keeps the damage display that its hits add up on, until that display goes.
/// </summary>
public class Pet : MonoBehaviour
{
	public DamageDisplayer damageDisplay;
}
