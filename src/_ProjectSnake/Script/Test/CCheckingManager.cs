/*
 * Unity component that registers itself as the static Instance in Awake, then in Start builds a
 * CMatchChecking and fetches the HTTP service singleton.
 */
using UnityEngine;
using System.Net.Sockets;
using JClientV2;
using JCore.Net.HTTP;

public class CCheckingManager : MonoBehaviour
{
	public CCheckingManager()
	{}
	
	private static CCheckingManager m_pInstance = null;
	public static CCheckingManager Instance
	{
		get
		{
			return m_pInstance;
		}
	}
	private void Awake()
	{
		// Unity defers Destroy until the end of the frame, so the assignment below still runs.
		Destroy(gameObject);
		
		m_pInstance = this;

	}
	
	//// Use this for initialization

	void Start ()
	{
        CMatchChecking pMatchChecking = new CMatchChecking(13578);        

        JHttpService httpService = JHttpService.GetInstance();
    }
}
