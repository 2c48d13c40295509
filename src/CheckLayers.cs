/*
 * An empty component with no behaviour of its own; the attribute also lets it run in edit mode.
 */
using UnityEngine;
[ExecuteInEditMode]
public class CheckLayers : MonoBehaviour {
}
