// NUM doubles as "no resource type" for buildings that are neither farms nor silos.
public enum eResourceType
{
	OIL,
	METAL,
	GEMS,
	NUM
}
