/// <summary>
/// Maps a render batch ID to the layer whose value RenderBatch uses as its render queue. Cliff,
/// grass and both sand batches get their ground layers. World diffuse, blob shadow and any other ID
/// return NONE, which leaves the copied material's render queue unchanged.
/// </summary>
public class RenderBatchLayer
{
    public RenderBatchLayer()
    {
    }

    public static RenderLayers.eLayer GetLayer(eRenderBatchID batchID)
    {
        switch (batchID)
        {
            case eRenderBatchID.WORLD_DIFFUSE:
            case eRenderBatchID.BLOB_SHADOW:
            {
                return RenderLayers.eLayer.NONE;
            }
            case eRenderBatchID.GROUND_CLIFF:
            {
                return RenderLayers.eLayer.LOWER_GROUND;
            }
            case eRenderBatchID.GROUND_GRASS:
            {
                return RenderLayers.eLayer.PLINTH_GRASS;
            }
            case eRenderBatchID.GROUND_SAND:
            case eRenderBatchID.GROUND_SAND_ALPHA:
            {
                return RenderLayers.eLayer.GROUND_SAND;
            }
        }
        return RenderLayers.eLayer.NONE;
    }
}
