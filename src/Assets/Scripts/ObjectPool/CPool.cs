/*
 * Generic pool where Add queues items as waiting, Get moves the oldest waiting item into the
 * in-use list, and Return queues it again. m_AllComponent keeps every added item in insertion
 * order for the indexer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;




public class CPool<T>
{
	List<T>	m_AllComponent;


	Queue<T> m_Waiting;
	List<T>	 m_Using;

	private T	m_CurObj;
	private Transform	m_Parent;



	public CPool()
	{
		m_Waiting = new Queue<T>();
		m_Using = new List<T>();
		m_AllComponent = new List<T>();
	}

	public CPool(GameObject parent)
	{
		m_Waiting = new Queue<T>();
		m_Using = new List<T>();
		m_AllComponent = new List<T>();
		m_Parent = parent.transform;
	}




	public List<T> UsingCollection
	{
		get { return m_Using; }
	}

	public int Count
	{
		get { return m_Waiting.Count + m_Using.Count; }
	}

	public T this[int i]
	{
		// Indexes by order of Add, whether the item is currently waiting or in use.
		get { return m_AllComponent[i]; }
	}


	public void Add(T obj)
	{
		if (obj == null)
			return ;
		
		m_Waiting.Enqueue(obj);
		m_AllComponent.Add(obj);
	}


	public void Add(T obj, GameObject go)
	{
		if (obj == null)
			return ;

		m_Waiting.Enqueue(obj);
		m_AllComponent.Add(obj);
		
		go.transform.parent = m_Parent;
	}


	public T Get()
	{
		// With nothing waiting this yields default(T), null for reference types, which
		// PathFindSystem treats as an exhausted pool.
		if (m_Waiting.Count == 0)
			return default(T);

		m_CurObj = m_Waiting.Dequeue();

		if (m_CurObj != null)
		{
			m_Using.Add(m_CurObj);
		}
		return m_CurObj;
	}

	public void Return(T obj)
	{
		if (obj == null)
			return ; 

		m_Using.Remove(obj);
		m_Waiting.Enqueue(obj);
	}


	public void Clear()
	{
		m_Waiting.Clear();
		m_Using.Clear();
		m_AllComponent.Clear();
	}

}
