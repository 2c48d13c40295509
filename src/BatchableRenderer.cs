/*
 * Registers this object's renderer with the render-batch manager under its batch ID so it draws as
 * part of a combined mesh, and unregisters it when disabled. Start waits for the manager before
 * the first registration.
 */
using System.Collections;
using UnityEngine;

public class BatchableRenderer : MonoBehaviour
{
    public eRenderBatchID m_renderBatchID;

    /// <summary>
    /// Set at the end of Start; until then OnEnable skips registering and leaves the first
    /// registration to Start.
    /// </summary>
    private bool m_started;

    public BatchableRenderer()
    {
        return;
    }

    private void OnDisable()
    {
        if (this.m_renderBatchID != eRenderBatchID.NONE && RenderBatchManager.Instance() != null)
        {
            RenderBatchManager.Instance().RemoveRenderer(this);
        }
    }

    private void OnEnable()
    {
        if (this.m_started && this.m_renderBatchID != eRenderBatchID.NONE && RenderBatchManager.Instance() != null)
        {
            RenderBatchManager.Instance().AddRenderer(this);
        }
    }

    private IEnumerator Start()
    {
        if (this.m_renderBatchID != eRenderBatchID.NONE)
        {
            while (RenderBatchManager.Instance() == null)
            {
                yield return 0;
            }
            if (base.enabled)
            {
                RenderBatchManager.Instance().AddRenderer(this);
            }
        }
        this.m_started = true;
    }
}
