/*
 * Pools particle prefabs whose pooler id is a numeric particle id. The constructor finds or
 * creates a shared PoolerParticle root and always creates new Free and Occupied containers under
 * it, so the child scans that follow find nothing to adopt. InitNewPooler clones a cached template
 * and starts it inactive under Occupied. It then makes sure the clone has a CPoolerObjectParticle,
 * stamps it with the id and the PARTICLE type, and records it as occupied.
 */
using UnityEngine;

public class CPoolerParticle : CPooler
{
    /// <summary>
    /// Loaded once by GetTemplateObject and reused for every later instance from this pooler.
    /// </summary>
    Object mTemplateObject;

    #region Constructors
    /// <summary>
    /// Class Constructor
    /// </summary>
    /// <param name="idPooler">Pooler's ID</param>
    public CPoolerParticle(string idPooler) : base(idPooler)
    {
        GameObject RootPooler;
        if (GameObject.Find("PoolerParticle") == null)
        {
            RootPooler = new GameObject("PoolerParticle");
			if(CUGUIManager.Instance.GetCurrentUGUIScene().Name.Equals("PlayScene"))
			{
				(CMatchManager.Instance).name.OrganizeHierarchy(RootPooler);
			}
            RootPooler.transform.localPosition = Vector3.zero;
            RootPooler.transform.localScale = Vector3.one;
        }
        else
        {
            RootPooler = GameObject.Find("PoolerParticle");
        }
        // Unlike the UGUI pooler, there is no lookup by name here, so each construction adds a new
        // pair of containers.
        GameObject g = new GameObject(idPooler + "Free");
        g.transform.SetParent(RootPooler.transform, false);
        g.transform.localPosition = Vector3.zero;
        g.transform.localScale = Vector3.one;
        RootPoolerFree = g;
        
        GameObject g2 = new GameObject(idPooler + "Occupied");
        g2.transform.SetParent(RootPooler.transform, false);
        g2.transform.localPosition = Vector3.zero;
        g2.transform.localScale = Vector3.one;
        RootPoolerOccupied = g2;
        Transform temp;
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
            GameObject objInstance = Object.Instantiate(GetTemplateObject(idPooler)) as GameObject;
            objInstance.SetActive(false);
            objInstance.name = idPooler.ToString();

            objInstance.transform.SetParent(RootPoolerOccupied.transform, false);
            if (objInstance.GetComponent<CPoolerObjectParticle>() == null)
            {
                objInstance.AddComponent<CPoolerObjectParticle>();
            }
            objInstance.GetComponent<CPoolerObjectParticle>().IDPooler = idPooler;
            objInstance.GetComponent<CPoolerObjectParticle>().PoolerType=CPoolerManager.PoolerType.PARTICLE;
            PoolerOccupied.Add(objInstance);
            return objInstance;
        }
        catch (System.Exception)
        {
        }
        // Any exception during loading or setup ends here, and the caller gets null.
        return null;
    }

	/// <summary>
	/// Parses the id as an int to get the prefab name under Prefabs/Particles/; a non-numeric id
	/// throws, which InitNewPooler turns into a null result. After the first successful load, the
	/// cached template is returned whatever id is passed.
	/// </summary>
	Object GetTemplateObject(string idPooler)
	{
		if(mTemplateObject == null)
		{
			mTemplateObject = CDlcUtility.GetPrefab ("Prefabs/Particles/" + JParticleUtility.GetPrefabNameByID(int.Parse(idPooler)), ".prefab");
		}
		return mTemplateObject;
	}
    #endregion
}
