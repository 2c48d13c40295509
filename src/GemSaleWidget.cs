using UnityEngine;

internal class GemSaleWidget : MonoBehaviour
{
    //True if the widget should be displayed;
    bool m_active;


    //We listen to this event, this is the first we
    //get it (ie for toplevel screens).
    //Other screens send the event to us.
    private void OnEnable()
    {
        OnTransitionToScreenStarted();
    }

    void OnTransitionToScreenStarted()
    {
        IAPParams iapParams = SegmentParams.Instance().m_iapParams;
        
        // Children are switched rather than the widget itself, so this component stays enabled and
        // Update can keep watching for the sale to end.
        m_active = iapParams.IsSaleActive();
        if (m_active)
        {
            //See if we're a button to a specific IAP
            GemsPackIAP gemsDisable = GameObjectUtils.FindComponentInParents(transform, typeof(GemsPackIAP)) as GemsPackIAP;
            if (gemsDisable != null)
            {
                m_active = iapParams.IsSaleItem(gemsDisable.m_productId);
            }
        }

        // Undo any shrink left over from a sale that ended while this was last shown.
        transform.localScale = Vector3.one;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(m_active);
        }
    }

    void Update()
    {
        //Shrink away once the sale has ended
        if (m_active)
        {
            IAPParams iapParams = SegmentParams.Instance().m_iapParams;
            
            if (!iapParams.IsSaleActive())
            {
                if (transform.localScale.x > 0)
                {
                    // Shrinks at 3 units a second, so from full size the badge is gone in about a
                    // third of a second; it stays inactive only once re-enabled.
                    transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, Time.deltaTime * 3);
                }
            }
        }
    }
}
