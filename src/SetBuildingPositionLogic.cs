/*
 * Moves a local building to a new longitude and latitude as a server transaction. GetData sends
 * the instance ID, definition ID and target coordinates, and Apply writes the coordinates onto the
 * instance.
 */
using System.Collections;

public class SetBuildingPositionLogic : TransactionLogic
{
    private BuildingInstance m_instance;
    private float m_lon;
    private float m_lat;

  /// <summary>
  /// The parameters arrive latitude first, while the fields and the request list longitude first,
  /// so callers must pass lat then lon.
  /// </summary>
  public SetBuildingPositionLogic (BuildingInstance instance, float lat, float lon) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    Assert.Test (instance.IsLocalPlayer (), "Building not local");
    this.m_instance = instance;
    this.m_lon = lon;
    this.m_lat = lat;
  }

  public override string GetHandlerID ()
  {
    return "setBuildingPosition";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["instID"] = this.m_instance.ID;
    ht ["lon"] = this.m_lon;
    ht ["lat"] = this.m_lat;
    ht ["defID"] = this.m_instance.m_defID;
  }

  protected override void Apply ()
  {
    this.m_instance.m_coords.Longitude = this.m_lon;
    this.m_instance.m_coords.Latitude = this.m_lat;
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
