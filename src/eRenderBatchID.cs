// The combined mesh a BatchableRenderer is drawn in; NONE keeps it out of any batch.
public enum eRenderBatchID
{
	NONE,
	WORLD_DIFFUSE,
	BLOB_SHADOW,
	GROUND_CLIFF,
	GROUND_GRASS,
	GROUND_SAND,
	GROUND_SAND_ALPHA,
}
