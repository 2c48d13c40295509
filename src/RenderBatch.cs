/*
 * Merges the meshes of registered batchable renderers into one mesh drawn by a single MeshRenderer
 * on this object, and hides each source renderer while it is batched. Adding or removing a
 * renderer marks the batch dirty, and LateUpdate then rebuilds the combined mesh at most once per
 * frame. The first renderer added sets the batch's material and render queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RenderBatch : MonoBehaviour
{
    private MeshRenderer m_meshRenderer;

    private MeshFilter m_meshFilter;

    /// <summary>
    /// Set by add and remove, and cleared once LateUpdate has rebuilt the mesh.
    /// </summary>
    private bool m_dirty;

    private List<BatchableRenderer> m_renderers = new List<BatchableRenderer>();

    public RenderBatch()
    {
    }

    public void AddRenderer(BatchableRenderer batchable)
    {
        if (!this.m_renderers.Contains(batchable))
        {
            if (this.m_meshRenderer != null)
            {
                // A renderer is rejected only when both its shader and its main texture differ
                // from the batch's material; a rejected renderer keeps drawing on its own.
                if (this.m_meshRenderer.material.shader != batchable.renderer.material.shader && this.m_meshRenderer.material.mainTexture != batchable.renderer.material.mainTexture)
                {
                    Debug.LogError("Cannot add renderer as materials don't match!");
                    return;
                }
            }
            else
            {
                // On the first add the batch creates its filter and renderer and copies the
                // material, so changing the batch material leaves the source's material alone.
                this.m_meshFilter = base.gameObject.AddComponent<MeshFilter>();
                this.m_meshRenderer = base.gameObject.AddComponent<MeshRenderer>();
                this.m_meshRenderer.material = new Material(batchable.renderer.material);
                RenderLayers.eLayer layer = RenderBatchLayer.GetLayer(batchable.m_renderBatchID);
                if (layer != RenderLayers.eLayer.NONE)
                {
                    // The layer's enum value is used directly as the render queue number.
                    this.m_meshRenderer.material.renderQueue = (int)layer;
                }
            }
            this.m_renderers.Add(batchable);
            // Hides the source so it isn't drawn a second time beside the combined mesh.
            batchable.renderer.enabled = false;
            this.m_dirty = true;
        }
    }

    private void LateUpdate()
    {
        int i;
        if (this.m_dirty)
        {
            if (this.m_renderers.Count > 0)
            {
                MeshCombineUtility.MeshInstance[] instances = new MeshCombineUtility.MeshInstance[this.m_renderers.Count];
                for (i = 0; i < this.m_renderers.Count; i++)
                {
                    instances[i] = new MeshCombineUtility.MeshInstance();
                    // Each transform is baked into the mesh in world space at rebuild time, so a
                    // source that moves later isn't updated until the batch is dirtied again.
                    instances[i].transform.SetTRS(this.m_renderers[i].transform.position, this.m_renderers[i].transform.rotation, this.m_renderers[i].transform.lossyScale);
                    instances[i].mesh = this.m_renderers[i].GetComponent<MeshFilter>().sharedMesh;
                    instances[i].subMeshIndex = 0;
                }
                this.m_meshFilter.mesh = MeshCombineUtility.Combine(instances, false);
            }
            // An empty batch is hidden rather than rebuilt, and its old combined mesh stays
            // assigned.
            this.m_meshRenderer.enabled = this.m_renderers.Count > 0;
            this.m_dirty = false;
        }
    }

    public void RemoveRenderer(BatchableRenderer batchable)
    {
        if (this.m_renderers.Contains(batchable))
        {
            // Gives drawing back to the source renderer.
            batchable.renderer.enabled = true;
            this.m_renderers.Remove(batchable);
            this.m_dirty = true;
        }
    }
}
