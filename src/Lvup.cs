using UnityEngine;

/// <summary>
/// The level-up effect: shown on a target, and gone after its duration.
/// </summary>
public class Lvup : MonoBehaviour
{
    public float duration = 1f;

    public void Init(Transform target)
    {
        transform.parent = target;
        transform.localPosition = Vector3.zero;
    }

    public void Play()
    {
        gameObject.SetActive(true);
        Destroy(gameObject, duration);
    }
}
