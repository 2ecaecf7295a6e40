/*
 * Wraps a List<T>, exposing only count, indexed access, clear, append and removal of the first
 * equal element; the inventory panel keeps one per item type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CCatalog<T>
{
    private List<T> pCatalog;

    public CCatalog()
    {
        pCatalog = new List<T>();
    }

    public int Count
    {
        get { return pCatalog.Count; }
    }

    public T this[int i]
    {
        get { return pCatalog[i]; }
        set { pCatalog[i] = value; }
    }

    public void Clear()
    {
        pCatalog.Clear();
    }

    public void Add(T obj)
    {
        pCatalog.Add(obj);
    }

    public void Remove(T obj)
    {
        pCatalog.Remove(obj);
    }    
}
