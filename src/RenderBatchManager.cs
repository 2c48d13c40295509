/*
 * Singleton that owns one RenderBatch per batch ID, each on a child GameObject named after that ID
 * and created on first use. Batchable renderers register and unregister here, and each call is
 * forwarded to the matching batch.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderBatchManager : MonoBehaviour
{
    private static RenderBatchManager g_instance = null;

    private Dictionary<eRenderBatchID, RenderBatch> m_batches = new Dictionary<eRenderBatchID, RenderBatch>();

    public RenderBatchManager()
    {
    }

    public void AddRenderer(BatchableRenderer batchable)
    {
        // The first renderer with a given ID creates that ID's batch object under this manager.
        if (!this.m_batches.ContainsKey(batchable.m_renderBatchID))
        {
            GameObject batchObject = new GameObject(string.Concat("Batch_", batchable.m_renderBatchID));
            batchObject.transform.parent = base.transform;
            this.m_batches[batchable.m_renderBatchID] = batchObject.AddComponent<RenderBatch>();
        }
        this.m_batches[batchable.m_renderBatchID].AddRenderer(batchable);
    }

    private void Awake()
    {
        RenderBatchManager.g_instance = this;
    }

    public static RenderBatchManager Instance()
    {
        return RenderBatchManager.g_instance;
    }

    public void RemoveRenderer(BatchableRenderer batchable)
    {
        // Removing a renderer whose ID has no batch yet does nothing.
        if (this.m_batches.ContainsKey(batchable.m_renderBatchID))
        {
            this.m_batches[batchable.m_renderBatchID].RemoveRenderer(batchable);
        }
    }
}
