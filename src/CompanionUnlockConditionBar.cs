using UnityEngine;

/// <summary>
/// One unlock condition on a locked banner: the item it asks for, how many of it are held, and
/// whether it is met.
/// </summary>
public class CompanionUnlockConditionBar : MonoBehaviour
{
    public UILabel conditionLabel;
    public GameObject completedMark;

    public void Setup(CompanionCriteria criteria)
    {
        string itemName = ServerSettingManager.Instance.dict_AllItemBaseInfo.TryGetValue(criteria.itemId, out var item) ? item.ItemName : criteria.itemId;
        conditionLabel.text = itemName + " " + Mathf.Min(criteria.OwnedQuantity(), criteria.quantity) + "/" + criteria.quantity;
        completedMark.SetActive(criteria.IsCompleted());
    }
}
