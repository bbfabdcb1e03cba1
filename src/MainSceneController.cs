using UnityEngine;

/// <summary>
/// The main scene: its main button, and copies of buttons for the tutorial to point at.
/// </summary>
public class MainSceneController : MonoBehaviour
{
    public static MainSceneController Instance;

    public UIButton MainBtn;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A copy of source standing where target stands, beside it.
    /// </summary>
    public GameObject CloneForClone(GameObject source, GameObject target)
    {
        var copy = Instantiate(source, target.transform.parent);
        copy.transform.position = target.transform.position;
        copy.SetActive(true);
        return copy;
    }
}
