/*
 * Pools UGUI prefabs by id. The constructor finds or creates a shared PoolerUGUI root and, under
 * it, one Free and one Occupied container named after the id. It then adopts any children those
 * containers already hold into PoolerFree and PoolerOccupied, so building a pooler again for the
 * same id picks up objects parked earlier. InitNewPooler instantiates a fresh copy of the prefab,
 * tags it with the id and the UGUI pooler type, and records it as occupied.
 */
using UnityEngine;

/// <summary>
/// UGUI Pooler
/// </summary>
public class CPoolerUGUI : CPooler
{
    #region Constructor
    /// <summary>
    /// Default Constructor
    /// </summary>
    /// <param name="idPooler"></param>
    public CPoolerUGUI(string idPooler) : base(idPooler)
    {
        GameObject RootPooler;
        if (GameObject.Find("PoolerUGUI") == null)
        {
            RootPooler = new GameObject("PoolerUGUI");
			// Only in PlayScene is the new root handed to OrganizeHierarchy on the match manager's
			// name.
			if(CUGUIManager.Instance.GetCurrentUGUIScene().Name.Equals("PlayScene"))
			{
				(CMatchManager.Instance).name.OrganizeHierarchy(RootPooler);
			}
            RootPooler.transform.localPosition = Vector3.zero;
            RootPooler.transform.localScale = Vector3.one;
        }
        else
        {
            RootPooler = GameObject.Find("PoolerUGUI");
        }
        // GameObject.Find only finds active objects, so an inactive container with this name would
        // not be reused and a new one would be made.
        if (GameObject.Find(idPooler + "Free") == null)
        {
            GameObject g = new GameObject(idPooler + "Free");
            g.transform.SetParent(RootPooler.transform, false);
            g.transform.localPosition = Vector3.zero;
            g.transform.localScale = Vector3.one;
            RootPoolerFree = g;
        }
        else
        {
            RootPoolerFree = GameObject.Find(idPooler + "Free");
        }
        if (GameObject.Find(idPooler + "Occupied") == null)
        {
            GameObject g2 = new GameObject(idPooler + "Occupied");
            g2.transform.SetParent(RootPooler.transform, false);
            g2.transform.localPosition = Vector3.zero;
            g2.transform.localScale = Vector3.one;
            RootPoolerOccupied = g2;
        }
        else
        {
            RootPoolerOccupied = GameObject.Find(idPooler + "Occupied");
        }        Transform temp;
        // Existing children are adopted as they are; nothing here changes their active state.
        int count = RootPoolerFree.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            temp = RootPoolerFree.transform.GetChild(i);
            PoolerFree.Add(temp.gameObject);
        }

        count = RootPoolerOccupied.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            temp = RootPoolerOccupied.transform.GetChild(i);
            PoolerOccupied.Add(temp.gameObject);
        }
    }
    #endregion

    #region Protected Methods
    public override GameObject InitNewPooler(string idPooler)
    {
        try
        {
            // The prefab is loaded from Prefabs/UGUI/ plus the id, starts inactive and is parented
            // under Occupied.
            GameObject objInstance = Object.Instantiate(CDlcUtility.GetPrefab("Prefabs/UGUI/" + idPooler,".prefab")) as GameObject;
            objInstance.SetActive(false);
            objInstance.name = idPooler.ToString();
            
            objInstance.transform.SetParent(RootPoolerOccupied.transform, false);
            // Prefabs without the component get a plain CPoolerObjectUGUI, so the id and type can
            // always be stamped.
            if (objInstance.GetComponent<CPoolerObjectUGUI>() == null)
            {
                objInstance.AddComponent<CPoolerObjectUGUI>();
            }
            objInstance.GetComponent<CPoolerObjectUGUI>().IDPooler = idPooler;
            objInstance.GetComponent<CPoolerObjectUGUI>().PoolerType = CPoolerManager.PoolerType.UGUI;
            PoolerOccupied.Add(objInstance);
            return objInstance;
        }
        catch (System.Exception)
        {

        }
        // Any exception during loading or setup ends here, so callers get null and must check for
        // it.
        return null;
    }
    #endregion
}
