/*
 * When enabled, loads the current region event's banner into this object's downloadable texture.
 * Does nothing when the player is not in an event or the metadata is missing.
 */
using UnityEngine;

public class EventBannerImage : MonoBehaviour
{
    private void OnEnable()
    {
        RegionEventData regionEventData = PlayerData.GetRegionEventData();
        if (!regionEventData.IsInEvent())
        {
            return;
        }

        RegionEventMetaData metaData = regionEventData.GetMetaData();
        if (metaData != null)
        {
            DownloadableUITexture bannerTexture = base.gameObject.GetComponent<DownloadableUITexture>();
            bannerTexture.Init(metaData.GetBannerImageURL());
        }
    }
}
