/*
 * Adds no behaviour; its presence on a GameObject is the only information it carries.
 */
using UnityEngine;

public class DefenderUnit : MonoBehaviour
{

}
