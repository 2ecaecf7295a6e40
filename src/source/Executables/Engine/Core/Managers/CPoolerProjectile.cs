/*
 * Keeps a singleton pool of projectile entities and starts projectiles by writing their parameters
 * into a CAction handed to a pooled projectile. The pool is filled with ten entities from
 * CEntityManager when the instance is built, and grows by ten more whenever Get comes back empty.
 * SpawnProjectile with a target id checks the projectile's fly type. Most types get a
 * PROJECTILE_SPAWN action, while AnimationPath projectiles, and any spawn aimed at a point, go
 * through SpawnProjectileAnimationPath with explicit start and end positions. GetInstance creates
 * the singleton lazily and DestroyInstance clears it.
 */
using UnityEngine;

public class CPoolerProjectile
{
    #region Member Var

    /// <summary>
    /// Used both for the initial fill and for each growth step.
    /// </summary>
    const int m_nDefaultSize = 10;            //Default pool size

    CPool<CProjectile> m_Pooler;				 //Pool Container

    #endregion

    #region Constructor

    /// <summary>
    /// Private, so the only way to build the pool is through GetInstance.
    /// </summary>
    CPoolerProjectile()
    {

        //initialize pooler
        m_Pooler = new CPool<CProjectile>();

        //initialize starting pool
        for (int i = 0; i < m_nDefaultSize; i++)
        {
            // Initial entities are named projectile1 to projectile10; entities added later by
            // IncreasePoolSize are all named projectile.
            CProjectile newEntity = (CProjectile)CEntityManager.Instance.CreateObject(MOBA.EEntityType.Projectile, "projectile" + (i + 1),
                string.Empty,
                true, true,
                true,
                0,
                string.Empty, 0, 0);
            m_Pooler.Add(newEntity);
        }
    }

    #endregion

    #region Singleton
    private static object s_SingletonLock = new object();
    private static CPoolerProjectile s_Instance = null;

    /// <summary>
    /// Singleton instance.
    /// </summary>
    public static CPoolerProjectile Instance
    {
        // Only reads the field, so it returns null until GetInstance has run or after
        // DestroyInstance.
        get
        {
            lock (s_SingletonLock)
            {
                return s_Instance;
            }
        }
    }

    public static CPoolerProjectile GetInstance()
    {
        lock (s_SingletonLock)
        {
            if (s_Instance == null)
            {
                s_Instance = new CPoolerProjectile();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Clears the pool before dropping the instance; the next GetInstance builds a fresh pool with
    /// ten new entities.
    /// </summary>
    public static void DestroyInstance()
    {
        if (s_Instance != null)
        {
            s_Instance.Clear();
        }
        s_Instance = null;
    }

    #endregion

    #region Pooler Control

    /// <summary>
    /// Recreates the container if it is missing, then adds ten entities, so a pool that has run dry
    /// can serve the retry in the spawn methods.
    /// </summary>
    void IncreasePoolSize()
    {
        if (m_Pooler == null)
        {
            m_Pooler = new CPool<CProjectile>();
        }

        CEntityManager entityManager = CEntityManager.Instance;
        for (int i = 0; i < m_nDefaultSize; i++)
        {
            CProjectile newEntity = (CProjectile)entityManager.CreateObject(MOBA.EEntityType.Projectile
                , "projectile"
                , string.Empty
                , true, true, true
                , 0
                , string.Empty
                , 0
                , 0);
            m_Pooler.Add(newEntity);
        }
    }

    void Clear()
    {
        m_Pooler.Clear();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The spawn methods treat a null result as an empty pool.
    /// </summary>
    CProjectile Get()
    {
        return m_Pooler.Get();
    }

    public void Return(CProjectile obj)
    {
        m_Pooler.Return(obj);
    }

    public CProjectile SpawnProjectile(ushort projectileID,
        ushort ownerUDID,
        ushort targetUDID,
        ushort damagePhysical,
        ushort damageFire,
        ushort damageIce,
        ushort damageLightning,
        ushort damagePoison,
        ushort damageDarkness,
        ushort damageArcane,
        ushort damageLight,
        MOBA.EHitType hitType = default(MOBA.EHitType),
        ushort dummyType = 2)
    {
        ProjectileInfo data = JParticleUtility.GetInfoProjectile(projectileID);
		// Only AnimationPath projectiles need positions, so every other fly type is spawned from
		// ids alone.
		if(data.type != MOBA.EProjectileFlyType.AnimationPath)
		{		
	        // The values go into the action in this fixed order and width: eleven ushorts, then
	        // the hit type narrowed to a byte, then the dummy type as a ushort. Reordering them
	        // changes the payload the projectile receives.
	        CAction action = CAction.Create(MOBA.EAction.PROJECTILE_SPAWN);
	        action.Write(projectileID);
	        action.Write(ownerUDID);
	        action.Write(targetUDID);
	        action.Write(damagePhysical);
	        action.Write(damageFire);
	        action.Write(damageIce);
	        action.Write(damageLightning);
	        action.Write(damagePoison);
	        action.Write(damageDarkness);
	        action.Write(damageArcane);
	        action.Write(damageLight);
	        action.Write((byte)hitType);
	        action.Write(dummyType);
	
	        CProjectile newProjectile = Get();
	        // Grows the pool once, then retries a single time.
	        if (newProjectile == null)
	        {
	            IncreasePoolSize();
	            newProjectile = Get();
	        }
	        newProjectile.AddAction(action);
	        return newProjectile;
		}else{
			CEntity owner = CEntityManager.Instance.FindEntityByUDID(ownerUDID);
			CEntity target = CEntityManager.Instance.FindEntityByUDID(targetUDID);
		
			// The start point is the owner's dummy of the given type, and the end is five units
			// above the target; a target at (10, 0, 4) gives an end of (10, 5, 4).
			Vector3 start = CGameUtility.GetDummyPosition(owner,(EDummyType)dummyType);
			Vector3 end = target.GetPosition()+Vector3.up*5;
			
			return SpawnProjectileAnimationPath(projectileID,
			                             ownerUDID,
			                             targetUDID,
			                             start,
			                             end,
			                             damagePhysical,
			                             damageFire,
			                             damageIce,
			                             damageLightning,
			                             damagePoison,
			                             damageDarkness,
			                             damageArcane,
			                             damageLight,
			                             hitType,
			                             dummyType);
		}
    }
	/// <summary>
	/// Aims at a world point instead of an entity. The start is the owner's ProjectileOutput dummy,
	/// the target id is written as 0 and dummyType keeps its default.
	/// </summary>
	public CProjectile SpawnProjectile(ushort projectileid,
		                                     ushort ownerid,
		                                     Vector3 target,
		                                     ushort damagePhysical,
		                                     ushort damageFire,
		                                     ushort damageIce,
		                                     ushort damageLightning,
		                                     ushort damagePoison,
		                                     ushort damageDarkness,
		                                     ushort damageArcane,
		                                     ushort damageLight,
		                                     MOBA.EHitType hitType = default(MOBA.EHitType))
	{		
		CEntity owner = CEntityManager.Instance.FindEntityByUDID(ownerid);
		Vector3 start = CGameUtility.GetDummyPosition(owner,EDummyType.ProjectileOutput);
		Vector3 end = target;
		
		return SpawnProjectileAnimationPath(projectileid,
		                             ownerid,
		                             0,
		                             start,
		                             end,
		                             damagePhysical,
		                             damageFire,
		                             damageIce,
		                             damageLightning,
		                             damagePoison,
		                             damageDarkness,
		                             damageArcane,
		                             damageLight,
		                             hitType);
	}

	public CProjectile SpawnProjectileAnimationPath(ushort projectileid,
	                                              ushort ownerid,
	                                              ushort targetid,
	                                              Vector3 begin,
	                                              Vector3 end,
	                                              ushort damagePhysical,
	                                              ushort damageFire,
	                                              ushort damageIce,
	                                              ushort damageLightning,
	                                              ushort damagePoison,
	                                              ushort damageDarkness,
	                                              ushort damageArcane,
	                                              ushort damageLight,
	                                              MOBA.EHitType hitType = default(MOBA.EHitType),
	                                              ushort dummyType = 2)
	{
		// Payload order: projectile, owner and target ids, then the begin and end coordinates as
		// six floats, then eight damage values, then the hit type as a byte and finally the dummy
		// type.
		CAction action = CAction.Create(MOBA.EAction.PROJECTILE_SPAWN_ANIMATION_PATH);
		
		action.Write(projectileid); 
		action.Write(ownerid); 
		action.Write(targetid); 
		action.Write(begin.x); 	
		action.Write(begin.y); 		
		action.Write(begin.z); 
		action.Write(end.x); 		
		action.Write(end.y); 		
		action.Write(end.z); 
		action.Write(damagePhysical);	
		action.Write(damageFire);		
		action.Write(damageIce);			
		action.Write(damageLightning);			
		action.Write(damagePoison);				
		action.Write(damageDarkness);					
		action.Write(damageArcane);						
		action.Write(damageLight);							
		action.Write((byte)hitType);
		action.Write(dummyType);							
		
		// Grows the pool once and retries if no projectile is free.
		CProjectile newProjectile = Get();
		if (newProjectile == null)
		{
			IncreasePoolSize();
			newProjectile = Get();
		}
		
		// send the action to the newly spawned projectile
		newProjectile.AddAction(action);		
		return newProjectile;
	}
    #endregion
}
