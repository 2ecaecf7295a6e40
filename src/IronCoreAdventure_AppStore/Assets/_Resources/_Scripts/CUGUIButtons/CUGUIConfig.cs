using UnityEngine;

public class CUGUIConfig : MonoBehaviour
{
	public string DefaultScene = string.Empty;

	// Use this for initialization
	private void Start () {
		// Passes the Inspector-set DefaultScene to the UI manager when this object starts.
		CUGUIManager.Init(DefaultScene);
	}
}
