/*
 * Caches named attachment points in a character hierarchy during Awake, located with
 * CGameUtility.FindObject, and hands them out by EDummyType. The fields are public, so they appear
 * in the inspector, but Awake overwrites any values assigned there. In GetDummy, a missing Pelvis
 * silently falls back to the component's own object. Any other missing dummy breaks out of the
 * switch, logs an error and also returns the component's own object, so callers get an object
 * rather than null.
 */
using UnityEngine;
using JCore;

public class CDummyMapping : MonoBehaviour
{
    /// <summary>
    /// Always set to the component's own gameObject in Awake.
    /// </summary>
    public	GameObject		m_pRoot		  = null;
    /// <summary>
    /// Found by the bone name "spine1", not by a Dummy_ name like the others.
    /// </summary>
    public	GameObject		m_pPelvis	  = null;
    public	GameObject		m_pProjectileInput		  = null;
    public	GameObject		m_pProjectileOutput		  = null;
    public	GameObject		m_pAboveParticle		  = null;
    public	GameObject		m_pBelowParticle		  = null;
    public	GameObject		m_pHealthBar		  = null;
    public	GameObject		m_pStraightBegin		  = null;
    public	GameObject		m_pStraightEnd		  = null;
    /// <summary>
    /// Effect slots 1 to 20 map one-to-one to children named Dummy_Effect_N and to
    /// EDummyType.Effect_N.
    /// </summary>
    public	GameObject		m_pEffect_1		  = null;
    public	GameObject		m_pEffect_2		  = null;
    public	GameObject		m_pEffect_3		  = null;
    public	GameObject		m_pEffect_4		  = null;
    public	GameObject		m_pEffect_5		  = null;
    public	GameObject		m_pEffect_6		  = null;
    public	GameObject		m_pEffect_7		  = null;
    public	GameObject		m_pEffect_8		  = null;
    public	GameObject		m_pEffect_9		  = null;
    public	GameObject		m_pEffect_10		  = null;
    public	GameObject		m_pEffect_11		  = null;
    public	GameObject		m_pEffect_12		  = null;
    public	GameObject		m_pEffect_13		  = null;
    public	GameObject		m_pEffect_14		  = null;
    public	GameObject		m_pEffect_15		  = null;
    public	GameObject		m_pEffect_16		  = null;
    public	GameObject		m_pEffect_17		  = null;
    public	GameObject		m_pEffect_18		  = null;
    public	GameObject		m_pEffect_19		  = null;
    public	GameObject		m_pEffect_20		  = null;
    

    /// <summary>
    /// Runs before any Start, so GetDummy calls from Start see the cached fields; calls from
    /// another script's Awake may run before this one.
    /// </summary>
    void Awake()
    {
        m_pRoot = gameObject;
        // Each lookup replaces the field outright, including when no matching child exists, so
        // editor-assigned references do not survive.
        m_pPelvis = CGameUtility.FindObject(gameObject, "spine1");	 
        m_pProjectileInput = CGameUtility.FindObject(gameObject, "Dummy_ProjectileInput");	 
        m_pProjectileOutput = CGameUtility.FindObject(gameObject, "Dummy_ProjectileOutput");	 
        m_pAboveParticle = CGameUtility.FindObject(gameObject, "Dummy_AboveParticle");	 
        m_pBelowParticle = CGameUtility.FindObject(gameObject, "Dummy_BelowParticle");	 
        m_pHealthBar = CGameUtility.FindObject(gameObject, "Dummy_HealthBar");	 
        m_pStraightBegin = CGameUtility.FindObject(gameObject, "Dummy_StraightBegin");	 
        m_pStraightEnd = CGameUtility.FindObject(gameObject, "Dummy_StraightEnd");	 
        m_pEffect_1 = CGameUtility.FindObject(gameObject, "Dummy_Effect_1");	 
        m_pEffect_2 = CGameUtility.FindObject(gameObject, "Dummy_Effect_2");	 
        m_pEffect_3 = CGameUtility.FindObject(gameObject, "Dummy_Effect_3");	 
        m_pEffect_4 = CGameUtility.FindObject(gameObject, "Dummy_Effect_4");	 
        m_pEffect_5 = CGameUtility.FindObject(gameObject, "Dummy_Effect_5");	 
        m_pEffect_6 = CGameUtility.FindObject(gameObject, "Dummy_Effect_6");	 
        m_pEffect_7 = CGameUtility.FindObject(gameObject, "Dummy_Effect_7");	 
        m_pEffect_8 = CGameUtility.FindObject(gameObject, "Dummy_Effect_8");	 
        m_pEffect_9 = CGameUtility.FindObject(gameObject, "Dummy_Effect_9");	 
        m_pEffect_10 = CGameUtility.FindObject(gameObject, "Dummy_Effect_10");	 
        m_pEffect_11 = CGameUtility.FindObject(gameObject, "Dummy_Effect_11");	 
        m_pEffect_12 = CGameUtility.FindObject(gameObject, "Dummy_Effect_12");	 
        m_pEffect_13 = CGameUtility.FindObject(gameObject, "Dummy_Effect_13");	 
        m_pEffect_14 = CGameUtility.FindObject(gameObject, "Dummy_Effect_14");	 
        m_pEffect_15 = CGameUtility.FindObject(gameObject, "Dummy_Effect_15");	 
        m_pEffect_16 = CGameUtility.FindObject(gameObject, "Dummy_Effect_16");	 
        m_pEffect_17 = CGameUtility.FindObject(gameObject, "Dummy_Effect_17");	 
        m_pEffect_18 = CGameUtility.FindObject(gameObject, "Dummy_Effect_18");	 
        m_pEffect_19 = CGameUtility.FindObject(gameObject, "Dummy_Effect_19");	 
        m_pEffect_20 = CGameUtility.FindObject(gameObject, "Dummy_Effect_20");	 
    }

    /// <summary>
    /// For example, asking for Effect_3 on an object named "Hero" with no Dummy_Effect_3 child
    /// breaks out of the switch, logs "[CDummyMapping] Hero could not find Effect_3." and returns
    /// Hero itself.
    /// </summary>
    public GameObject GetDummy(EDummyType dummyType)
    {
        switch(dummyType)
        {
            // Pelvis is the only case that falls back to the root without logging an error.
            case EDummyType.Pelvis:					if(m_pPelvis == null)							{ return gameObject;}		else { return m_pPelvis; }                        
            // Root is assigned in Awake, so this break is only reached if GetDummy is called
            // before Awake has run.
            case EDummyType.Root:					if(m_pRoot == null)								{ break; }					else { return m_pRoot; }                        
            case EDummyType.ProjectileInput:		if(m_pProjectileInput == null)					{ break; }					else { return m_pProjectileInput; }                        
            case EDummyType.ProjectileOutput:		if(m_pProjectileOutput == null)					{ break; }					else { return m_pProjectileOutput; }                        
            case EDummyType.AboveParticle:			if(m_pAboveParticle == null)					{ break; }					else { return m_pAboveParticle; }                        
            case EDummyType.BelowParticle:			if(m_pBelowParticle == null)					{ break; }					else { return m_pBelowParticle; }                        
            case EDummyType.HealthBar:				if(m_pHealthBar == null)						{ break; }					else { return m_pHealthBar; }                        
            case EDummyType.StraightBegin:			if(m_pStraightBegin == null)					{ break; }					else { return m_pStraightBegin; }                        
            case EDummyType.StraightEnd:			if(m_pStraightEnd == null)						{ break; }					else { return m_pStraightEnd; }                        
            case EDummyType.Effect_1:				if(m_pEffect_1 == null)							{ break; }					else { return m_pEffect_1; }                        
            case EDummyType.Effect_2:				if(m_pEffect_2 == null)							{ break; }					else { return m_pEffect_2; }                        
            case EDummyType.Effect_3:				if(m_pEffect_3 == null)							{ break; }					else { return m_pEffect_3; }                        
            case EDummyType.Effect_4:				if(m_pEffect_4 == null)							{ break; }					else { return m_pEffect_4; }                        
            case EDummyType.Effect_5:				if(m_pEffect_5 == null)							{ break; }					else { return m_pEffect_5; }                        
            case EDummyType.Effect_6:				if(m_pEffect_6 == null)							{ break; }					else { return m_pEffect_6; }                        
            case EDummyType.Effect_7:				if(m_pEffect_7 == null)							{ break; }					else { return m_pEffect_7; }                        
            case EDummyType.Effect_8:				if(m_pEffect_8 == null)							{ break; }					else { return m_pEffect_8; }                        
            case EDummyType.Effect_9:				if(m_pEffect_9 == null)							{ break; }					else { return m_pEffect_9; }                        
            case EDummyType.Effect_10:				if(m_pEffect_10 == null)						{ break; }					else { return m_pEffect_10; }                        
            case EDummyType.Effect_11:				if(m_pEffect_11 == null)						{ break; }					else { return m_pEffect_11; }                        
            case EDummyType.Effect_12:				if(m_pEffect_12 == null)						{ break; }					else { return m_pEffect_12; }                        
            case EDummyType.Effect_13:				if(m_pEffect_13 == null)						{ break; }					else { return m_pEffect_13; }                        
            case EDummyType.Effect_14:				if(m_pEffect_14 == null)						{ break; }					else { return m_pEffect_14; }                        
            case EDummyType.Effect_15:				if(m_pEffect_15 == null)						{ break; }					else { return m_pEffect_15; }                        
            case EDummyType.Effect_16:				if(m_pEffect_16 == null)						{ break; }					else { return m_pEffect_16; }                        
            case EDummyType.Effect_17:				if(m_pEffect_17 == null)						{ break; }					else { return m_pEffect_17; }                        
            case EDummyType.Effect_18:				if(m_pEffect_18 == null)						{ break; }					else { return m_pEffect_18; }                        
            case EDummyType.Effect_19:				if(m_pEffect_19 == null)						{ break; }					else { return m_pEffect_19; }                        
            case EDummyType.Effect_20:				if(m_pEffect_20 == null)						{ break; }					else { return m_pEffect_20; }
            // Enum values with no case here take the same logging fallback as missing dummies.
            default:break;
        }

        JLog.Log(ELoglevel.ERROR, "[CDummyMapping] " + gameObject.name + " could not find " + dummyType.ToString() + ".");
        // Returning the owning object keeps callers working, for example by attaching effects at
        // the root instead of at the missing point.
        return gameObject;
    }
}
