/*
 * Pools line renderer prefabs in the same layout as the audio pool, under a shared
 * "PoolerLineRenderer" root with "<id>Free" and "<id>Occupied" children. The template loads from
 * "Prefabs/LineRenderers/<id>". Unlike the audio pool, it is fetched once per pool and then
 * cached. Each instance is tagged with CPoolerObjectLineRenderer carrying its id and the
 * LINERENDERER type.
 */
using System;
using UnityEngine;

public class CPoolerLineRenderer : CPooler
{
    /// <summary>
    /// Null until the first InitNewPooler call, and shared by every instance this pool creates.
    /// </summary>
    private UnityEngine.Object mTemplateObject;

    public CPoolerLineRenderer(string idPooler): base(idPooler)
    {
        GameObject root;
        if (GameObject.Find("PoolerLineRenderer") == null)
        {
            root = new GameObject("PoolerLineRenderer");
            root.transform.localPosition = Vector3.zero;
            root.transform.localScale = Vector3.one;
        }
        else
        {
            root = GameObject.Find("PoolerLineRenderer");
        }

        GameObject goFree = new GameObject(idPooler + "Free");
        goFree.transform.SetParent(root.transform, false);
        goFree.transform.localPosition = Vector3.zero;
        goFree.transform.localScale = Vector3.one;
        RootPoolerFree = goFree;

        GameObject goOccupied = new GameObject(idPooler + "Occupied");
        goOccupied.transform.SetParent(root.transform, false);
        goOccupied.transform.localPosition = Vector3.zero;
        goOccupied.transform.localScale = Vector3.one;
        RootPoolerOccupied = goOccupied;

        //Collect List Pooler
        Transform child;
        int childCount = RootPoolerFree.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            child = RootPoolerFree.transform.GetChild(i);
            PoolerFree.Add(child.gameObject);
        }

        childCount = RootPoolerOccupied.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            child = RootPoolerOccupied.transform.GetChild(i);
            PoolerOccupied.Add(child.gameObject);
        }
    }
    
    public override GameObject InitNewPooler(string idPooler)
    {
        try
        {
            // Starts inactive under the occupied root and is listed as in use. The caller
            // activates it.
            GameObject go = GameObject.Instantiate(GetTemplateObject(idPooler)) as GameObject;
            go.SetActive(false);
            go.name = idPooler.ToString();
            go.transform.SetParent(RootPoolerOccupied.transform, false);
            // Adds the component only if the prefab lacks it, so the id and type can be set on it.
            if (go.GetComponent<CPoolerObjectLineRenderer>() == null)
            {
                go.AddComponent<CPoolerObjectLineRenderer>();
            }
            go.GetComponent<CPoolerObjectLineRenderer>().IDPooler = idPooler;
            go.GetComponent<CPoolerObjectLineRenderer>().PoolerType = CPoolerManager.PoolerType.LINERENDERER;
            PoolerOccupied.Add(go);
            return go;
        }
        catch (Exception)
        {
            // Any exception, such as a null template making Instantiate throw, makes Use return
            // null.
            return null;
        }
    }

    private UnityEngine.Object GetTemplateObject(string idPooler)
    {
    	// A load that yields null is retried on the next call. After the first successful load,
    	// later idPooler arguments are ignored.
    	if (mTemplateObject == null)
    	{
    		mTemplateObject = CDlcUtility.GetPrefab ("Prefabs/LineRenderers/"+idPooler, ".prefab");
    	}
    	return mTemplateObject;
    }
}
