/*
 * Displays a point-of-interest base model. Init destroys any model it made before and loads the
 * prefab for the given type from Resources. It then parents the prefab under this object with an
 * identity local transform, and puts it and all its children on this object's layer.
 */
using UnityEngine;

public class POIModelView : MonoBehaviour
{
    private GameObject m_building;

    public void Init(MapPOI.eType type)
    {
        if (this.m_building != null)
        {
            Destroy(this.m_building);
        }
        GameObject original = Resources.Load("Buildings/POI_Bases/" + MapPOI.GetPrefabName(type)) as GameObject;
        this.m_building = Instantiate(original) as GameObject;
        this.m_building.transform.parent = base.transform;
        this.m_building.transform.localScale = Vector3.one;
        this.m_building.transform.localPosition = Vector3.zero;
        this.m_building.transform.localRotation = Quaternion.identity;
        GameObjectUtils.SetLayersRecursive(this.m_building.transform, base.gameObject.layer);
    }
}
