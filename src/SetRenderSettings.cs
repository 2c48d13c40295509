/*
 * Lets a caller set the scene's ambient light colour through a write-only property.
 */
using UnityEngine;

public class SetRenderSettings : MonoBehaviour
{
	private const double SECONDS_IN_DAY_RECIP = 1.1574074074074073E-05;

	public Color ambient
	{
		set { RenderSettings.ambientLight = value; }
	}

}
