/*
 * Drives one pooled projectile through a per-tick state machine. Idle does nothing. Start places
 * the projectile at the caster's output dummy, spawns particles and prepares flight data. Flying
 * advances a visual position and a separate logic position. End applies damage, releases particles
 * and returns the entity to its pool. RefreshInfo must load the projectile config before Start
 * runs, because every later step reads it. Follow projectiles fly a linear logic path from caster
 * to target while the visible object chases the target's input dummy; animation-path projectiles
 * move along the entity's own path.
 */
using System;
using System.Collections.Generic;
using JAnimationPath;
using UnityEngine;

public class CProjectileController : MonoBehaviour, IMobaFixupdate, JUnityControllerInterface
{
    //####################################################################################################
    #region Attribute

    private CProjectile m_pEntity;

    /// <summary>
    /// Target and caster are cached at Start. Either can be null, and a null caster skips all
    /// damage.
    /// </summary>
    private CCharacter m_pTarget;

    private CCharacter m_pCaster;

    private Vector3 m_vDirection = Vector3.zero;

    MOBA.EProjectileState m_eState;

    private ProjectileInfo m_pInfo;

    GameObject m_pParticle;

    GameObject m_pTargetParticle;

    /// <summary>
    /// Linear path built at Start for Follow projectiles; it is borrowed from
    /// JTrajectoryPathFactory and handed back once complete.
    /// </summary>
    ITrajectoryPath m_pLogicPath;

    Transform m_pTargetTransform;

    /// <summary>
    /// Position on the logic path, reported by GetLogicPosition; only Follow and AnimationPath
    /// flights update it.
    /// </summary>
    private Vector3 m_vLogicPosition = Vector3.zero;

    private Vector3 m_vLogicStartPos = Vector3.zero;

    private Vector3 m_vLogicTargetPos = Vector3.zero;

    /// <summary>
    /// Parameter bag reused for the path factory, keyed begin, end and duration.
    /// </summary>
    Dictionary<String, object> m_AnimationPathExtraData = new Dictionary<string, object>();

    private float m_fTime;

    /// <summary>
    /// Scratch holder: first the caster's dummy mapping, then, in Follow mode, the target's.
    /// </summary>
    CDummyMapping m_pDummyMappingTMP;

    // For Physic
    private Vector3 m_vForce = Vector3.zero;

    /// <summary>
    /// Selects which dummy on the caster marks the launch point; SetDummyOutput changes it.
    /// </summary>
    private EDummyType m_eDummyOutput = EDummyType.ProjectileOutput;

    #endregion

    //####################################################################################################
    #region Override/Base Method

    #region JUnityControllerInterface

    public CEntity GetEntity()
    {
        return m_pEntity;
    }

    public void SetEntity( CEntity value )
    {
        // The as-cast stores null if the entity is not a CProjectile.
        m_pEntity = value as CProjectile;
    }
    #endregion JUnityControllerInterface

    public Vector3 GetLogicPosition()
    {
        return m_vLogicPosition;
    }

    public bool IsActive()
    {
        // activeInHierarchy is also false when a parent object is inactive.
        return gameObject.activeInHierarchy;
    }

    #endregion

    //####################################################################################################
    #region Public Method

    internal void SetActive( bool p )
    {
        this.gameObject.SetActive( p );
    }

    internal void Init()
    {
        // Sets up a fresh pooled instance: Idle state, a dummy mapping component, hidden, and
        // registered with CMatchManager as a controller.
        m_eState = MOBA.EProjectileState.Idle;
        this.gameObject.AddComponent<CDummyMapping>();
        this.SetActive( false );
        CMatchManager.Instance.AddController( this );
    }

    public virtual void ManualFixupdate()
    {
        // During a tutorial no state advances, so projectiles stay where they are.
        if ( CMatchManager.Instance.IsTutorial() )
        {
            return;
        }

        switch ( m_eState )
        {
            case MOBA.EProjectileState.Idle:
                break;

            case MOBA.EProjectileState.Start:
                {
                    // Start always moves to Flying in the same tick, even when UpdateStateStart
                    // returns early; a Follow projectile then has no logic path and ends on its
                    // next tick.
                    this.UpdateStateStart();
                    this.SetState( MOBA.EProjectileState.Flying );
                }
                break;

            case MOBA.EProjectileState.Flying:
                {
                    if ( this.UpdateStateFlying() == false )
                    {
                        this.SetState( MOBA.EProjectileState.End );
                    }
                }
                break;


            case MOBA.EProjectileState.End:
                {
                    // The two end routines differ: only the normal one plays a sound and forces a
                    // replay update, and only the path one returns the entity's animation path to
                    // the factory.
                    if ( this.IsAnimationPathMode() == false )
                    {
                        this.UpdateStateEnd();
                    }
                    else
                    {
                        this.UpdateStateEndAnimationPath();
                    }
                }
                break;
        }
    }

    private void UpdateStateStart()
    {
        m_pTarget = m_pEntity.GetTargetEntity() as CCharacter;
        m_pCaster = m_pEntity.GetOwnerEntity() as CCharacter;

        // Without a caster, the caster's dummy mapping or the launch dummy, the projectile keeps
        // its old transform and gets no particles or flight data.
        if ( m_pCaster == null )
        {
            return;
        }

        // Check to set start position
        m_pDummyMappingTMP = m_pCaster.CharController.DummyMapping;

        if ( m_pDummyMappingTMP == null )
        {
            return;
        }

        var projectileOutput = m_pDummyMappingTMP.GetDummy( m_eDummyOutput );

        if ( projectileOutput == null )
        {
            return;
        }

        // Set program data
        this.transform.position = projectileOutput.transform.position;
        // The transform is placed first so the replay snapshot below records the launch pose.
        this.transform.eulerAngles = projectileOutput.transform.eulerAngles;

        // Force update entity info for replay
        CReplayManager.Instance.ForceUpdateEntityInfo( m_pEntity );

        // Create particle
        if ( m_pInfo.particle != string.Empty )
        {
            // Particle strings have the form name-number; for example, Spark-2 gives the name
            // Spark and the number 2. A string without '-' makes index 1 throw, and a non-numeric
            // second part makes int.Parse throw.
            string[] m_pParticleData = m_pInfo.particle.Split( new char[ 1 ] { '-' } );
            m_pParticle = CPoolerManager.Instance.UseParticle( m_pEntity, m_pParticleData[ 0 ], int.Parse( m_pParticleData[ 1 ] ) );
        }

        // Create particle
        if ( m_pTarget != null && m_pInfo.targetparticle != string.Empty )
        {
            string[] m_pTargetParticleData = m_pInfo.targetparticle.Split( new char[ 1 ] { '-' } );
            // With a target, the target particle spawns once at the target's root position; with
            // no target, an animation-path projectile spawns it at the path's end point.
            m_pTargetParticle = CPoolerManager.Instance.UseParticle( m_pTarget.UnityGameObject.transform.position, m_pTargetParticleData[ 0 ], int.Parse( m_pTargetParticleData[ 1 ] ), false );
        }
        else if ( IsAnimationPathMode() && m_pInfo.targetparticle != string.Empty )
        {
            string[] m_pTargetParticleData = m_pInfo.targetparticle.Split( new char[ 1 ] { '-' } );
            m_pTargetParticle = CPoolerManager.Instance.UseParticle( m_pEntity.GetPathAnimationEnd(), m_pTargetParticleData[ 0 ], int.Parse( m_pTargetParticleData[ 1 ] ), false );
        }

        switch ( m_pInfo.type )
        {
            case MOBA.EProjectileFlyType.Follow:
                {
                    // Get target transform
                    if ( m_pTarget == null )
                    {
                        // Follow needs a target that has a dummy mapping and a ProjectileInput
                        // dummy; if any of these is missing, the code throws instead of launching.
                        throw new Exception( "[CProjectileController] Projectile doesn't follow because target is null." );
                    }

                    m_pTargetTransform = m_pTarget.UnityGameObject.transform;

                    // Check to set target position
                    m_pDummyMappingTMP = m_pTarget.CharController.DummyMapping;

                    if ( m_pDummyMappingTMP == null )
                    {
                        throw new Exception( "[CProjectileController] Projectile doesn't follow because can't get dummy mapping of target." );
                    }

                    projectileOutput = m_pDummyMappingTMP.GetDummy( EDummyType.ProjectileInput );

                    if ( projectileOutput == null )
                    {
                        throw new Exception( "[CProjectileController] Projectile doesn't follow because can't get dummy of target." );
                    }

                    // The visible projectile homes on this dummy transform, which moves with the
                    // target every tick.
                    m_pTargetTransform = projectileOutput.transform;

                    if ( m_pTarget != null )
                    {
                        m_vLogicTargetPos = m_pTarget.GetPosition();
                    }

                    // The logic endpoints come from entity positions frozen at launch, so the
                    // logic flight does not track a moving target.
                    m_vLogicStartPos = m_pCaster.GetPosition();

                    float fLogicDistance = JCore.JMathHelper.Distance( m_vLogicTargetPos, m_vLogicStartPos );

                    // Duration is distance over speed: 12 units at speed 6 gives 2 seconds. A
                    // speed of 0 gives an infinite float duration rather than an exception.
                    float fLogicTime = fLogicDistance / m_pInfo.speed;

                    m_AnimationPathExtraData[ "begin" ] = m_vLogicStartPos;
                    m_AnimationPathExtraData[ "end" ] = m_vLogicTargetPos;
                    m_AnimationPathExtraData[ "duration" ] = fLogicTime;

                    m_pLogicPath = JTrajectoryPathFactory.Instance.Create( ETrajectoryType.Linear, m_AnimationPathExtraData );
                }
                break;

            case MOBA.EProjectileFlyType.Straight:
                {
                    m_vDirection = ( m_pEntity.GetTargetPoint() - transform.position ).normalized;
                    // Height is removed after normalizing, so the flat vector is shorter than 1
                    // when the launch point and the target point differ in height.
                    m_vDirection.y = 0f;
                }
                break;


            case MOBA.EProjectileFlyType.AnimationPath:
                {
                }
                break;
        }
    }

    private bool UpdateStateFlying()
    {
        // Visual movement runs before the logic step, and only the logic result decides whether
        // the flight goes on.
        this.UpdateStateFlyVisualize();

        return this.UpdateStateFlyLogic();
    }

    private bool UpdateStateFlyLogic()
    {
        switch ( m_pInfo.type )
        {
            case MOBA.EProjectileFlyType.Follow:
                {
                    if ( m_pLogicPath == null )
                    {
                        return false;
                    }

                    // The finished path goes back to the factory and is cleared here before the
                    // flight ends.
                    if ( m_pLogicPath.IsComplete() == true )
                    {
                        JTrajectoryPathFactory.Instance.Return( m_pLogicPath );
                        m_pLogicPath = null;
                        return false;
                    }

                    // Advances the path by one fixed timestep.
                    m_vLogicPosition = m_pLogicPath.Calculate( Time.fixedDeltaTime );
                }
                return true;


            case MOBA.EProjectileFlyType.Straight:
                return false;

            case MOBA.EProjectileFlyType.AnimationPath:
                {
                    if ( m_pEntity.m_pAnimationPath.IsComplete() == true )
                    {
                        return false;
                    }

                    m_vLogicPosition = m_pEntity.m_pAnimationPath.Calculate( Time.fixedDeltaTime );

                    // Here the visible position is set to the logic position, unlike in Follow.
                    transform.position = m_vLogicPosition;
                }
                return true;
        }

        return false;
    }

    private void UpdateStateFlyVisualize()
    {
        switch ( m_pInfo.type )
        {
            case MOBA.EProjectileFlyType.Follow:
                {
                    if ( m_pTargetTransform != null )
                    {
                        // Moves at most speed times fixedDeltaTime per tick toward the dummy; for
                        // example, speed 10 with a 0.02 s step gives 0.2 units.
                        transform.position = Vector3.MoveTowards( transform.position, m_pTargetTransform.position, m_pInfo.speed * Time.fixedDeltaTime );
                    }

                    if ( m_pTargetTransform != null && ( m_pTargetTransform.position - transform.position ).sqrMagnitude <= 1.0f )
                    {
                        // Hit
                        return;
                    }
                }
                break;

            case MOBA.EProjectileFlyType.Straight:
                {
                }
                break;

            case MOBA.EProjectileFlyType.AnimationPath:
                {
                }
                break;
        }
    }

    /// <summary>
    /// Impact for projectiles that are not on an animation path: damage, a replay snapshot, an
    /// optional hero sound for the caster, particle release, cleared links, then hide and pool.
    /// </summary>
    private void UpdateStateEnd()
    {
        // Hit
        ApplyDamage();

        // Force update entity info for replay
        CReplayManager.Instance.ForceUpdateEntityInfo( m_pEntity );

        // Play sound
        if ( m_pCaster != null && m_pInfo.soundFX != string.Empty )
        {
            string m_pHeroModel = m_pCaster.GetCharacterData()._Model;

            // The sound folder is the base SFX path plus the caster's model name and a slash; the
            // file name comes from the config.
            string heroSoundPath = CDataManager.SFX_HERO_BASE_PATH + m_pHeroModel + @"/";
            CAudioManager.Instance.PlaySFX3D( heroSoundPath, m_pInfo.soundFX, transform.position, false );
        }

        if ( m_pParticle != null )
        {
            CPoolerManager.Instance.ReturnParticle( m_pParticle );
            m_pParticle = null;
        }
        if ( m_pTargetParticle != null )
        {
            CPoolerManager.Instance.ReturnParticle( m_pTargetParticle );
            m_pTargetParticle = null;
        }

        m_vDirection = Vector3.zero;

        // Owner and target IDs are cleared before pooling, so a reused entity starts without old
        // links.
        m_pEntity.SetOwnerID( 0 );
        m_pEntity.SetTargetUDID( 0 );

        this.gameObject.SetActive( false );
        // The object is hidden before the entity goes back to the pool.
        CPoolerProjectile.Instance.Return( m_pEntity );

    }

    private void UpdateStateEndAnimationPath()
    {
        // Hit
        ApplyDamage();

        if ( m_pParticle != null )
        {
            CPoolerManager.Instance.ReturnParticle( m_pParticle );
            m_pParticle = null;
        }
        if ( m_pTargetParticle != null )
        {
            CPoolerManager.Instance.ReturnParticle( m_pTargetParticle );
            m_pTargetParticle = null;
        }

        // Stores whatever the factory's Return gives back in place of the used path.
        m_pEntity.m_pAnimationPath = JTrajectoryPathFactory.Instance.Return( m_pEntity.m_pAnimationPath );

        m_pEntity.SetOwnerID( 0 );
        m_pEntity.SetTargetUDID( 0 );

        this.gameObject.SetActive( false );
        CPoolerProjectile.Instance.Return( m_pEntity );

    }

    /// <summary>
    /// Must succeed before Start; false means there is no config for this ID, and m_pInfo is left
    /// null.
    /// </summary>
    public bool RefreshInfo()
    {
        //////////////////////////////////////////////////
        // Get projectile info
        //////////////////////////////////////////////////

        ushort unProjectileID = m_pEntity.GetProjectileConfigID();

        m_pInfo = JParticleUtility.GetInfoProjectile( unProjectileID );

        if ( m_pInfo == null )
        {
            return false;
        }

        //////////////////////////////////////////////////

        return true;
    }

    public MOBA.EProjectileFlyType GetFlyType()
    {
        if ( m_pInfo != null )
        {

            return m_pInfo.type;
        }

        // Without loaded config, the fly type reads as Follow.
        return MOBA.EProjectileFlyType.Follow;
    }

    public void SetState( MOBA.EProjectileState state )
    {
        m_eState = state;
    }

    public MOBA.EProjectileState GetState()
    {
        return m_eState;
    }

    public bool IsAnimationPathMode()
    {
        // Reads m_pInfo without a check, so RefreshInfo must have loaded the config.
        return ( m_pInfo.type == MOBA.EProjectileFlyType.AnimationPath );
    }

    public ProjectileInfo GetProjectileInfo()
    {
        return m_pInfo;
    }

    public void SetDummyOutput( EDummyType dummyType )
    {
        m_eDummyOutput = dummyType;
    }

    private void ApplyDamage()
    {
        // Hit
        bool bCanApplyDamage = false;

        // Damage is allowed when any of the eight elements is above zero; the chain stops at the
        // first one found.
        if ( m_pEntity.GetDamage( MOBA.EElemental.Physical ) > 0 )
        {
            bCanApplyDamage = true;
        }
        else if ( m_pEntity.GetDamage( MOBA.EElemental.Fire ) > 0 )
        {
            bCanApplyDamage = true;
        }
        else if ( m_pEntity.GetDamage( MOBA.EElemental.Ice ) > 0 )
        {
            bCanApplyDamage = true;
        }
        else if ( m_pEntity.GetDamage( MOBA.EElemental.Lightning ) > 0 )
        {
            bCanApplyDamage = true;
        }
        else if ( m_pEntity.GetDamage( MOBA.EElemental.Poison ) > 0 )
        {
            bCanApplyDamage = true;
        }
        else if ( m_pEntity.GetDamage( MOBA.EElemental.Darkness ) > 0 )
        {
            bCanApplyDamage = true;
        }
        else if ( m_pEntity.GetDamage( MOBA.EElemental.Arcane ) > 0 )
        {
            bCanApplyDamage = true;
        }
        else if ( m_pEntity.GetDamage( MOBA.EElemental.Light ) > 0 )
        {
            bCanApplyDamage = true;
        }

        // A missing caster cancels damage, because the critical and pierce chances come from the
        // caster's data.
        if ( m_pCaster == null )
        {
            bCanApplyDamage = false;
        }

        if ( bCanApplyDamage == true )
        {
            MOBA.EHitType eHitType = m_pEntity.GetHitType();
            MOBA.EApllyDamageCondition eCondition = MOBA.EApllyDamageCondition.None;

            // Get ability of caster
            CCharacterData pDataCharacter = m_pCaster.GetCharacterData();

            // Chances are rolled once per impact, so every enemy hit by an AoE shares the same
            // rolls; the damage distance is always 0 here.
            byte uchChanceCritical = CGameUtility.LogicalRandomChance( pDataCharacter.GetChanceCritical() );
            byte uchDamageDistance = 0;
            byte uchPierceShield = CGameUtility.LogicalRandomChance( pDataCharacter.GetChancePierceShield() );
            byte uchPierceResistance = CGameUtility.LogicalRandomChance( pDataCharacter.GetChancePierceResistance() );

            // AoE - Splash
            // Find Opponent
            if ( eHitType == MOBA.EHitType.AoeNormal || eHitType == MOBA.EHitType.AoeCombol )
            {
                CCharacter pCaster = m_pCaster;
                UInt16 unAoeRadius = pCaster.GetCharacterData().GetAoeRange();
                // The AoE centre is where the projectile object sits at impact; the radius is the
                // caster's AoE range, and only alive enemies are scanned.
                Vector3 vCenter = this.transform.position;
                MOBA.EScanMode eScanMode = MOBA.EScanMode.AllEnemyAlive;

                CGameUtility.ApplyDamageAOE( m_pCaster, null, vCenter, eScanMode, unAoeRadius,
                    m_pEntity.GetDamage( MOBA.EElemental.Physical ),
                    m_pEntity.GetDamage( MOBA.EElemental.Fire ),
                    m_pEntity.GetDamage( MOBA.EElemental.Ice ),
                    m_pEntity.GetDamage( MOBA.EElemental.Lightning ),
                    m_pEntity.GetDamage( MOBA.EElemental.Poison ),
                    m_pEntity.GetDamage( MOBA.EElemental.Darkness ),
                    m_pEntity.GetDamage( MOBA.EElemental.Arcane ),
                    m_pEntity.GetDamage( MOBA.EElemental.Light ),
                    uchChanceCritical,
                    uchDamageDistance,
                    uchPierceShield,
                    uchPierceResistance,
                    eHitType,
                    string.Empty,
                    string.Empty,
                    true );
            }
            else
            {
                // A single-target hit needs a target that is still alive; otherwise nothing is
                // dealt.
                if ( m_pTarget != null && m_pTarget.IsAlive() == true )
                {
                    CGameUtility.ApplyDamage( m_pCaster, m_pTarget,
                        m_pEntity.GetDamage( MOBA.EElemental.Physical ),
                        m_pEntity.GetDamage( MOBA.EElemental.Fire ),
                        m_pEntity.GetDamage( MOBA.EElemental.Ice ),
                        m_pEntity.GetDamage( MOBA.EElemental.Lightning ),
                        m_pEntity.GetDamage( MOBA.EElemental.Poison ),
                        m_pEntity.GetDamage( MOBA.EElemental.Darkness ),
                        m_pEntity.GetDamage( MOBA.EElemental.Arcane ),
                        m_pEntity.GetDamage( MOBA.EElemental.Light ),
                        uchChanceCritical,
                        uchDamageDistance,
                        uchPierceShield,
                        uchPierceResistance,
                        eHitType,
                        string.Empty,
                        string.Empty,
                        true );
                }
            }
        }
    }

    // For pool object
    public void EnableAnimator( bool val )
    {
    }

    #endregion
}
