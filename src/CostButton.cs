/*
 * Shows an item's gem, oil and metal costs on three child labels, and on click forwards that cost
 * to a target object by message name. Awake must run before Init, because Init writes through the
 * child objects that Awake finds.
 */
using UnityEngine;

public class CostButton : MonoBehaviour
{
    public GameObject m_target;
    public string m_messageName = "OnClick";
    private ItemCost m_cost;
    private GameObject m_gemsCost;
    private GameObject m_oilCost;
    private GameObject m_metalCost;

    private void Awake()
    {
        m_gemsCost = GameObjectUtils.FindChildGameObject(base.transform, "Cost_Gems");
        m_metalCost = GameObjectUtils.FindChildGameObject(base.transform, "Cost_Metal");
        m_oilCost = GameObjectUtils.FindChildGameObject(base.transform, "Cost_Oil");
    }

    public void Init(ItemCost cost)
    {
        this.m_cost = cost;
        this.SetCost(this.m_gemsCost, this.m_cost.m_gems, eResourceType.GEMS);
        this.SetCost(this.m_oilCost, this.m_cost.m_oil, eResourceType.OIL);
        this.SetCost(this.m_metalCost, this.m_cost.m_metal, eResourceType.METAL);
    }

    private void OnClick()
    {
        if (this.m_target != null)
        {
            // SendMessage passes the stored cost as the argument, so the target's handler receives
            // an ItemCost, which is null if Init was never called.
            this.m_target.SendMessage(this.m_messageName, this.m_cost);
        }
    }

    private void SetCost(GameObject costObject, int cost, eResourceType resourceType)
    {
        // A zero or negative cost hides that resource's child entirely.
        if (cost > 0)
        {
            costObject.SetActive(true);
            UILabel label = GameObjectUtils.GetComponentInChildren<UILabel>(costObject, true);
            label.text = NGUIUtils.GetNiceNumber(cost);
            // Gem costs stay white. Oil or metal turns red when the cost exceeds the player's
            // available amount, e.g. a cost of 500 with 300 in stock.
            label.color = (resourceType == eResourceType.GEMS) ? Color.white : (!(cost > PlayerData.GetResourceInventory().GetNumAvailable(resourceType)) ? Color.white : Color.red);
        }
        else
        {
            costObject.SetActive(false);
        }
    }
}
