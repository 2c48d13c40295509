/*
 * On enable, loads the event points icon into this object's downloadable texture whenever event
 * metadata exists, without checking whether an event is running.
 */
using UnityEngine;

public class EventPointTypeImage : MonoBehaviour
{
    private void OnEnable()
    {
        RegionEventData regionEventData = PlayerData.GetRegionEventData();
        RegionEventMetaData metaData = regionEventData.GetMetaData();
        if (metaData != null)
        {
            DownloadableUITexture iconTexture = base.gameObject.GetComponent<DownloadableUITexture>();
            iconTexture.Init(metaData.GetPointsIconImageURL());
        }
    }
}
