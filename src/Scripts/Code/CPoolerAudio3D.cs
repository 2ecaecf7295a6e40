/*
 * Pools 3D audio prefabs under a shared scene root named "PoolerAudio3D", found by name or
 * created. Each pool id gets its own "<id>Free" and "<id>Occupied" child roots. New instances load
 * from "Prefabs/<id>" through CDlcUtility. Each is tagged with CPoolerObjectAudio3D carrying its
 * id and the AUDIO3D type.
 */
using System;
using UnityEngine;

public class CPoolerAudio3D : CPooler
{
    public CPoolerAudio3D(string idPooler): base(idPooler)
    {
        GameObject root;
        // GameObject.Find matches active objects by name, so all audio pools share one root while
        // it exists and is active.
        if (GameObject.Find("PoolerAudio3D") == null)
        {
            root = new GameObject("PoolerAudio3D");
            root.transform.localPosition = Vector3.zero;
            root.transform.localScale = Vector3.one;
        }
        else
        {
            root = GameObject.Find("PoolerAudio3D");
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
            // The prefab is fetched again for every new instance, not cached.
            GameObject go = GameObject.Instantiate(CDlcUtility.GetPrefab("Prefabs/" + idPooler, ".prefab")) as GameObject;
            go.SetActive(false);
            go.name = idPooler.ToString();
            // Starts inactive under the occupied root and is counted as in use at once. The caller
            // activates it.
            go.transform.SetParent(RootPoolerOccupied.transform, false);
            // Adds the component only if the prefab lacks it, then sets the id and type on it.
            if (go.GetComponent<CPoolerObjectAudio3D>() == null)
            {
                go.AddComponent<CPoolerObjectAudio3D>();
            }
            go.GetComponent<CPoolerObjectAudio3D>().IDPooler = idPooler;
            go.GetComponent<CPoolerObjectAudio3D>().PoolerType = CPoolerManager.PoolerType.AUDIO3D;
            PoolerOccupied.Add(go);
            return go;
        }
        catch (Exception)
        {
            // Any exception, such as a prefab that fails to load, makes Use return null.
            return null;
        }
    }
}
