/*
 * UI graphic that clears its mesh on rebuild, so draws nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGUIRectBox : Graphic
{
	protected override void OnPopulateMesh(Mesh m)
	{
		m.Clear(false);
	}
}
