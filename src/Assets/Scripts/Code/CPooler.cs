/*
 * Base pool for GameObjects of one id. It keeps free and in-use objects in two lists and parents
 * them under matching root objects. Use hands out an inactive free object, or asks InitNewPooler
 * for a new one. The base InitNewPooler returns null, and subclasses create instances. Return
 * moves an object back. Subclasses must set both roots before Use or Return.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPooler
{
    private string m_IDPooler;
    private List<GameObject> m_PoolerFree;
    private List<GameObject> m_PoolerOccupied;
    private GameObject m_RootPoolerFree;
    private GameObject m_RootPoolerOccupied;

    public string IDPooler
    {
        get { return m_IDPooler; }
        set { m_IDPooler = value; }
    }

    public List<GameObject> PoolerFree
    {
        get { return m_PoolerFree; }
        set { m_PoolerFree = value; }
    }

    public List<GameObject> PoolerOccupied
    {
        get { return m_PoolerOccupied; }
        set { m_PoolerOccupied = value; }
    }

    public virtual GameObject Use()
    {
        if (PoolerFree != null)
        {
            for (int i = 0; i < PoolerFree.Count; i++)
            {
                // Only inactive free entries are reused, and an active one is skipped. The
                // handed-out object is not activated here.
                if (PoolerFree[i].activeInHierarchy == false)
                {
                    PoolerFree[i].transform.SetParent(RootPoolerOccupied.transform, false);
                    GameObject go = PoolerFree[i];
                    PoolerOccupied.Add(PoolerFree[i]);
                    // The loop exits right after this removal, so changing the list inside it does
                    // not skip entries.
                    PoolerFree.Remove(PoolerFree[i]);
                    return go;
                }
            }
        }

        // Reached when the free list is null or holds nothing reusable.
        return InitNewPooler(IDPooler);
    }

    public virtual void Return(GameObject objectOfPool)
    {
        // Null and already-free objects are ignored, so returning twice does not duplicate an
        // entry.
        if (objectOfPool == null || PoolerFree.Contains(objectOfPool))
        {
            return;
        }
        objectOfPool.transform.SetParent(RootPoolerFree.transform, false);
        // An object that was never in the occupied list is still added to the free list.
        objectOfPool.SetActive(false);
        PoolerFree.Add(objectOfPool);
        PoolerOccupied.Remove(objectOfPool);
    }

    public GameObject RootPoolerFree
    {
        get { return m_RootPoolerFree; }
        set { m_RootPoolerFree = value; }
    }

    public GameObject RootPoolerOccupied
    {
        get { return m_RootPoolerOccupied; }
        set { m_RootPoolerOccupied = value; }
    }

    public CPooler(string idPooler)
    {
        IDPooler = idPooler;
        PoolerFree = new List<GameObject>();
        PoolerOccupied = new List<GameObject>();
    }

    public virtual GameObject InitNewPooler(string idPooler)
    {
        return null;
    }
}
