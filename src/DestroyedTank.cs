// A tank lost while attacking: what it was and where it fell, read from the player's battle data.
public class DestroyedTank
{
	public TankDefinition m_definition;
	public MapCoord m_lonlat;
}
