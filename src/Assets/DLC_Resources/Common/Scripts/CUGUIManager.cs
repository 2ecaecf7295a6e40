/*
 * Models one UI panel: its ID, name, prefab, current state and the scene and panel to show after a
 * scene change, plus empty virtual lifecycle hooks that subclasses override. OnInit must run
 * before OnCreate. OnInit looks up the shared background, HUD and popup containers by object name,
 * and OnCreate parents its new instance under the popup container. OnDestroy drops those container
 * references, so OnInit is needed again before another OnCreate.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUGUIBase
{
	public int ID;							// 面板ID
	public string Name;						// 面板名稱
	public string PrefabName;				// 面板對應的Prefab名稱
	public string NextScene;				// 切換場景後，顯示的場景
	public string NextPanel;				// 切換場景後，顯示的面板

	public GameObject BackgroundPanel;		// 背景面板(在OnInit時會自動找相同名稱的物件)
	public GameObject HUDPanel;				// HUD面板(在OnInit時會自動找相同名稱的物件)
	public GameObject PopupPanel;			// 彈出面板(在OnInit時會自動找相同名稱的物件)
	public GameObject ParentPanel;			// 父母面板

	public CUGUIManager.UGUIState State;		// 面板目前狀態

	public Camera Camera;						// 相機

	public bool IsLoaded;						// 是否已經創建過(Instantiate)
	public bool IsLoadDefault;					// 場景切換中，是否由場景管理器預設載入

	public List<CUGUIBase> NextPreloadPanel = new List<CUGUIBase> ();

	public CUGUIBase(int id, string name, CUGUIManager.UGUIState state, string prefabName ="")
	{
		ID = id;
		Name = name;
		State = state;
		PrefabName = prefabName;
	}

	public virtual void OnCreate(string prefabName)
	{
		// Loads "Prefabs/UGUI/<prefabName>" with the ".prefab" extension through the DLC utility
		// and instantiates it at the origin with no rotation.
		GameObject prefab = Object.Instantiate(CDlcUtility.GetPrefab ("Prefabs/UGUI/" + prefabName, ".prefab"), Vector3.zero, Quaternion.identity) as GameObject;
		prefab.name = prefabName;
		// Passing false keeps the prefab's local layout relative to the popup container instead of
		// its world position, and the instance starts hidden.
		prefab.transform.SetParent(PopupPanel.transform, false);
		prefab.SetActive(false);
	}

	public virtual void OnInit()
	{
		BackgroundPanel = CGameUtility.FindObject(GameObject.Find("CanvasBG"), "Background");
		HUDPanel = CGameUtility.FindObject(GameObject.Find("CanvasOnTop"), "HUD");
		PopupPanel = CGameUtility.FindObject(GameObject.Find("CanvasOnTop"), "Popup");
	}

	public virtual void OnEnter()
	{
	}

	public virtual bool OnVisible()
	{
		return true;
	}

	public virtual void OnUpdateUGUI(float deltaTime)
	{
	}

	public virtual bool OnInvisible()
	{
		return true;
	}

	public virtual void OnExit()
	{
	}

	public virtual void OnDestroy()
	{
		BackgroundPanel = null;
		HUDPanel = null;
		PopupPanel = null;
		ParentPanel = null;
	}

	public virtual void SetNextScene(string nextScene, string nextPanel = "")
	{
		NextScene = nextScene;
		NextPanel = nextPanel;
	}

	public void SetProjectionCamera(bool isOrthographic)
	{
		// With no camera assigned the projection switch is skipped.
		if (Camera != null)
		{
			Camera.orthographic = isOrthographic;
		}
	}
}
