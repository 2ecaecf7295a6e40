// Stands in for the Amplify Color package: AmplifyColorEffect, the camera component that grades colours through a LUT texture.
using UnityEngine;

/// <summary>
/// This stub never applies LutTexture; Amplify Color grades the camera image with it.
/// </summary>
public class AmplifyColorEffect : MonoBehaviour
{
	// The lookup table the camera's colours are graded through; null grades nothing.
	public Texture LutTexture = null;
}
