/*
 * Each frame moves this object onto a target: in Type3D mode to Oject3D's screen point as seen by
 * Camera3D, otherwise to ObjectUI's world position, holding still while the target is missing or
 * inactive.
 */
using System;
using UnityEngine;

public class CUGUIFollow : MonoBehaviour
{
	public GameObject ObjectUI;
	public GameObject Oject3D;
	public TypeFollow Type;
	public Camera Camera3D;

	private void Update()
	{
		if (Type == TypeFollow.Type3D)
		{
			if (Oject3D && Oject3D.gameObject.activeInHierarchy && Camera3D)
			{
				this.transform.position = Camera3D.WorldToScreenPoint(Oject3D.transform.position);
			}
		}
		else
		{
			if (ObjectUI && ObjectUI.gameObject.activeInHierarchy)
			{
				this.transform.position = ObjectUI.transform.position;
			}
		}
	}

	public enum TypeFollow

	{
		TypeUI,

		Type3D
	}
}
