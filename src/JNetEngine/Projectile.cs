/*
 * Holds a networked projectile's state and turns spawn actions into that state and a running
 * controller. Each JObjectProperties field is created in the constructor and registered with the
 * base entity in RegisterObjectProperties; getters read CurrentValue and setters call SetValue.
 * SetupConnection has to run before OnNewAction or AutoUpdate, because both use the
 * CProjectileController it fetches from the GameObject. OnNewAction decodes each queued action's
 * payload in a fixed field order and stores the values. For the animation-path spawn it also
 * builds a trajectory path, and each spawn ends by activating the controller in its Start state.
 * AutoUpdate copies the controller's logic position and the GameObject's rotation back into the
 * entity's position and orientation properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MOBA;
using JNetworkLayer;

using JCore;
using JAnimationPath;

public class CProjectile : CEntity
{
    /// <summary>
    /// Unique IDs of the owner and target entities. 0 means none, and GetOwnerEntity and
    /// GetTargetEntity return null for it.
    /// </summary>
    protected JObjectProperties<ushort> m_nOwnerUDID;
    protected JObjectProperties<ushort> m_nTargetUDID;

    /// <summary>
    /// Config ID of the projectile. OnNewAction stores it before each RefreshInfo call on the
    /// controller.
    /// </summary>
    protected JObjectProperties<ushort> m_nProjectileID;

    /// <summary>
    /// Damage amounts, one property for each element that GetDamage handles. All of them start at
    /// 0.
    /// </summary>
    protected JObjectProperties<ushort> m_nDamagePhysical;
    protected JObjectProperties<ushort> m_nDamageFire;
    protected JObjectProperties<ushort> m_nDamageIce;
    protected JObjectProperties<ushort> m_nDamageLightning;
    protected JObjectProperties<ushort> m_nDamagePoison;
    protected JObjectProperties<ushort> m_nDamageDarkness;
    protected JObjectProperties<ushort> m_nDamageArcane;
    protected JObjectProperties<ushort> m_nDamageLight;
    protected JObjectProperties<byte> m_nHitType;
    /// <summary>
    /// Set by the PROJECTILE_SPAWN_ANIMATION_PATH branch of OnNewAction. IsInAnimationPathMode
    /// treats a null value as normal mode.
    /// </summary>
    public ITrajectoryPath m_pAnimationPath;

    // straight property
    protected JObjectProperties<Vector3> m_vTargetPos;

    // animation curve property
    protected JObjectProperties<byte> m_nAnimationPathType;
    /// <summary>
    /// Begin, end, duration and height of the trajectory. These four values are copied into the
    /// extra-data dictionary handed to the path factory.
    /// </summary>
    protected JObjectProperties<Vector3> m_vBegin;
    protected JObjectProperties<Vector3> m_vEnd;
    protected JObjectProperties<float> m_fDuration;
    protected JObjectProperties<float> m_fHeight;

    /// <summary>
    /// Controller component fetched in SetupConnection. It is null until then, so the methods that
    /// use it need SetupConnection to have run first.
    /// </summary>
    CProjectileController m_pController;

    /// <summary>
    /// Only creates each property with its name and default value. The properties are registered
    /// separately in RegisterObjectProperties.
    /// </summary>
    public CProjectile( EEntityType type, string name, GameObject gameObject, bool isController, bool isServer, bool isRemote )
        : base( type, name, gameObject, isController, isServer, isRemote )
    {
        m_nOwnerUDID = new JObjectProperties<ushort>("OwnerUDID", 0);
        m_nTargetUDID = new JObjectProperties<ushort>("TargetUDID", 0);

        m_nProjectileID = new JObjectProperties<ushort>("ProjectileConfigID", 0);

        m_nDamagePhysical = new JObjectProperties<ushort>("DamagePhysical", 0);
        m_nDamageFire = new JObjectProperties<ushort>("DamageFire", 0);
        m_nDamageIce = new JObjectProperties<ushort>("DamageIce", 0);
        m_nDamageLightning = new JObjectProperties<ushort>("DamageLightning", 0);
        m_nDamagePoison = new JObjectProperties<ushort>("DamagePoison", 0);
        m_nDamageDarkness = new JObjectProperties<ushort>("DamageDarkness", 0);
        m_nDamageArcane = new JObjectProperties<ushort>("DamageArcane", 0);
        m_nDamageLight = new JObjectProperties<ushort>("DamageLight", 0);
        m_nHitType = new JObjectProperties<byte>("HitType", 0);

        m_vTargetPos = new JObjectProperties<Vector3>("TargetPos", Vector3.zero);

        m_nAnimationPathType = new JObjectProperties<byte>("AnimationPathType", 0);
        m_vBegin = new JObjectProperties<Vector3>("Begin", Vector3.zero);
        m_vEnd = new JObjectProperties<Vector3>("End", Vector3.zero);
        m_fDuration = new JObjectProperties<float>("Duration", 0f);
        m_fHeight = new JObjectProperties<float>("Height", 0f);
    }

    public CEntity GetOwnerEntity()
    {
        // A zero UDID returns null without asking CEntityManager. A nonzero UDID goes to
        // FindEntityByUDID.
        return (m_nOwnerUDID.CurrentValue == 0) ? null : CEntityManager.Instance.FindEntityByUDID(m_nOwnerUDID.CurrentValue);
    }

    public ushort GetOwnerID()
    {
        return m_nOwnerUDID.CurrentValue;
    }
    public void SetOwnerID( ushort value )
    {
        m_nOwnerUDID.SetValue(value);
    }

    public Vector3 GetDummyPosition( int dummy )
    {
        // Goes from the owner's CDummyMapping to the dummy transform's world position. The int is
        // narrowed to byte before the cast to EDummyType, so 258 becomes 2.
        return GetOwnerEntity().UnityGameObject.GetComponent<CDummyMapping>().GetDummy( (EDummyType)(byte)dummy ).transform.position;
    }

    public CEntity GetTargetEntity()
    {
        return (m_nTargetUDID.CurrentValue == 0) ? null : CEntityManager.Instance.FindEntityByUDID(m_nTargetUDID.CurrentValue);
    }
    public ushort GetTargetUDID()
    {
        return m_nTargetUDID.CurrentValue;
    }
    public void SetTargetUDID( ushort value )
    {
        m_nTargetUDID.SetValue(value);
    }

    /// <summary>
    /// Maps each element to its own property. Any EElemental value not listed falls through to 0.
    /// </summary>
    public ushort GetDamage(EElemental type)
    {
        switch (type)
        {
            case EElemental.Physical:
                return m_nDamagePhysical.CurrentValue;
            case EElemental.Fire:
                return m_nDamageFire.CurrentValue;
            case EElemental.Ice:
                return m_nDamageIce.CurrentValue;
            case EElemental.Lightning:
                return m_nDamageLightning.CurrentValue;
            case EElemental.Poison:
                return m_nDamagePoison.CurrentValue;
            case EElemental.Darkness:
                return m_nDamageDarkness.CurrentValue;
            case EElemental.Arcane:
                return m_nDamageArcane.CurrentValue;
            case EElemental.Light:
                return m_nDamageLight.CurrentValue;
        }

        return 0;
    }

    public EHitType GetHitType()
    {
        // The stored byte is taken directly as the EHitType's underlying number.
        return (EHitType)m_nHitType.CurrentValue;
    }

    public Vector3 GetTargetPoint()
    {
        return m_vTargetPos.CurrentValue;
    }
    public void SetTargetPoint(Vector3 value)
    {
        m_vTargetPos.SetValue(value);
    }

    public ushort GetProjectileConfigID()
    {
        return m_nProjectileID.CurrentValue;
    }

    public ETrajectoryType GetPathAnimationType()
    {
        return (ETrajectoryType)m_nAnimationPathType.CurrentValue;
    }
    public Vector3 GetPathAnimationBegin()
    {
        return m_vBegin.CurrentValue;
    }
    public Vector3 GetPathAnimationEnd()
    {
        return m_vEnd.CurrentValue;
    }
    public float GetPathAnimationDuration()
    {
        return m_fDuration.CurrentValue;
    }
    public float GetPathAnimationHeight()
    {
        return m_fHeight.CurrentValue;
    }

    /// <summary>
    /// Each property created in the constructor is registered here after the base entity's own.
    /// Adding a property needs a line both in the constructor and here.
    /// </summary>
    public override void RegisterObjectProperties()
    {
        base.RegisterObjectProperties();

        RegisterObjectState(m_nOwnerUDID, false);
        RegisterObjectState(m_nTargetUDID, false);
        RegisterObjectState(m_nProjectileID, false);

        RegisterObjectState(m_nDamagePhysical, false);
        RegisterObjectState(m_nDamageFire, false);
        RegisterObjectState(m_nDamageIce, false);
        RegisterObjectState(m_nDamageLightning, false);
        RegisterObjectState(m_nDamagePoison, false);
        RegisterObjectState(m_nDamageDarkness, false);
        RegisterObjectState(m_nDamageArcane, false);
        RegisterObjectState(m_nDamageLight, false);
        RegisterObjectState(m_nHitType, false);

        // straight
        RegisterObjectState(m_vTargetPos, false);

        // trajectory
        RegisterObjectState(m_nAnimationPathType, false);
        RegisterObjectState(m_vBegin, false);
        RegisterObjectState(m_vEnd, false);
        RegisterObjectState(m_fDuration, false);
        RegisterObjectState(m_fHeight, false);
    }

    /// <summary>
    /// The base connection is set up first. The controller is then taken from this entity's
    /// GameObject, linked back to this entity and initialised.
    /// </summary>
    public override void SetupConnection()
    {
        base.SetupConnection();

        // controller
        m_pController = UnityGameObject.GetComponent<CProjectileController>();
        // SetEntity runs before Init, so Init sees the entity already linked.
        m_pController.SetEntity(this);
        m_pController.Init();
    }

    /// <summary>
    /// Processes every command in the current action list in order. For the animation-path spawn, a
    /// failed lookup returns early and the commands after it are skipped.
    /// </summary>
    protected override void OnNewAction()
    {
        base.OnNewAction();

        CActionList actionList = GetActionList();
        if (actionList.Commands.Count > 0)
        {
            // do action based on command id
            for (int i = 0; i < actionList.Commands.Count; i++)
            {
                CAction action = actionList.Commands[i];
                // Resetting the offset makes each payload decode from its first byte, whatever an
                // earlier read left it at.
                action.Offset = 0;

                switch (action.OpCode)
                {
                    // The payload holds the config ID, the owner UDID, the target UDID, eight
                    // ushort damages, a hit-type byte and a ushort dummy type, which is 25 bytes.
                    // All of it is read before the fly type is known.
                    case EAction.PROJECTILE_SPAWN:
                        ushort projectileConfigID = action.ReadUInt16();

                        ushort ownerUDID = action.ReadUInt16();
                        ushort targetUDID = action.ReadUInt16();

                        ushort damagePhysical = action.ReadUInt16();
                        ushort damageFire = action.ReadUInt16();
                        ushort damageIce = action.ReadUInt16();
                        ushort damageLightning = action.ReadUInt16();
                        ushort damagePoison = action.ReadUInt16();
                        ushort damageDarkness = action.ReadUInt16();
                        ushort damageArcane = action.ReadUInt16();
                        ushort damageLight = action.ReadUInt16();
                        byte hitType = action.ReadByte();

                        ushort dummyOutputType = action.ReadUInt16();

                        // The config ID is stored and RefreshInfo called before GetFlyType is
                        // consulted. The dummy output is first reset to ProjectileOutput.
                        m_nProjectileID.SetValue(projectileConfigID);
                        m_pController.RefreshInfo();
                        m_pController.SetDummyOutput(EDummyType.ProjectileOutput);

                        // Only Follow keeps the owner, target, damage and hit-type values read
                        // above. Straight reads three floats and another owner UDID from the rest
                        // of the payload, and AnimationPath stores nothing more.
                        switch (m_pController.GetFlyType() )
                        {
                            case EProjectileFlyType.Follow:
                                m_nOwnerUDID.SetValue(ownerUDID);
                                m_nTargetUDID.SetValue(targetUDID);

                                m_nDamagePhysical.SetValue(damagePhysical);
                                m_nDamageFire.SetValue(damageFire);
                                m_nDamageIce.SetValue(damageIce);
                                m_nDamageLightning.SetValue(damageLightning);
                                m_nDamagePoison.SetValue(damagePoison);
                                m_nDamageDarkness.SetValue(damageDarkness);
                                m_nDamageArcane.SetValue(damageArcane);
                                m_nDamageLight.SetValue(damageLight);
                                m_nHitType.SetValue(hitType);

                                // Replaces the ProjectileOutput default with the dummy type from
                                // the payload, narrowed from ushort to byte.
                                m_pController.SetDummyOutput( (EDummyType) (byte)dummyOutputType );
                            break;

                            case EProjectileFlyType.Straight:
                                // For Straight, the 25 header bytes are followed by the target
                                // point as x, y, z and then the owner UDID.
                                float x = action.ReadFloat();
                                float y = action.ReadFloat();
                                float z = action.ReadFloat();
                                Vector3 pos = new Vector3( x, y, z );

                                m_nOwnerUDID.SetValue(action.ReadUInt16());
                                m_vTargetPos.SetValue(pos);
                                break;

                            case EProjectileFlyType.AnimationPath:
                                break;
                        }

                        // Whatever the fly type, the controller ends up active and in its Start
                        // state.
                        m_pController.SetActive(true);
                        m_pController.SetState(EProjectileState.Start);
                        break;

                    // Fields are read in this order: config ID, owner, target, begin x y z, end x
                    // y z, eight damages, the hit-type byte and the dummy type. The sender has to
                    // write them in the same order.
                    case EAction.PROJECTILE_SPAWN_ANIMATION_PATH:
                        m_nProjectileID.SetValue(action.ReadUInt16());
                        // If RefreshInfo reports failure, the error is logged and the projectile
                        // goes back to CPoolerProjectile. The method then returns, so any later
                        // commands in the list are not processed.
                        if ( !m_pController.RefreshInfo() )
                        {
                            Debug.LogError("Projectile ID not found " + m_nProjectileID.CurrentValue);
                            CPoolerProjectile.Instance.Return(this);
                            return;
                        }
                        ProjectileInfo info = m_pController.GetProjectileInfo();

                        m_nOwnerUDID.SetValue(action.ReadUInt16());
                        m_nTargetUDID.SetValue(action.ReadUInt16());

                        // The trajectory type comes from the projectile's info, not from the
                        // payload.
                        m_nAnimationPathType.SetValue((byte)info.tranjectoryType);

                        float beginX = action.ReadFloat();
                        float beginY = action.ReadFloat();
                        float beginZ = action.ReadFloat();
                        float endX = action.ReadFloat();
                        float endY = action.ReadFloat();
                        float endZ = action.ReadFloat();

                        Vector3 begin = new Vector3( beginX, beginY, beginZ );
                        Vector3 end = new Vector3( endX, endY, endZ );
                        m_vBegin.SetValue(begin);
                        m_vEnd.SetValue(end);

                        m_nDamagePhysical.SetValue(action.ReadUInt16());
                        m_nDamageFire.SetValue(action.ReadUInt16());
                        m_nDamageIce.SetValue(action.ReadUInt16());
                        m_nDamageLightning.SetValue(action.ReadUInt16());
                        m_nDamagePoison.SetValue(action.ReadUInt16());
                        m_nDamageDarkness.SetValue(action.ReadUInt16());
                        m_nDamageArcane.SetValue(action.ReadUInt16());
                        m_nDamageLight.SetValue(action.ReadUInt16());
                        m_nHitType.SetValue(action.ReadByte());

                        m_pController.SetDummyOutput((EDummyType)(byte)action.ReadUInt16());

                        // The info computes the duration from begin and end. The height is the
                        // info's own trajectoryHeight.
                        m_fDuration.SetValue(info.GetDuration(begin, end));
                        m_fHeight.SetValue(info.trajectoryHeight);

                        // The static dictionary is shared by every CProjectile. All four keys are
                        // overwritten here just before Create, so the factory gets this spawn's
                        // values.
                        m_AnimationPathExtraData["begin"] = GetPathAnimationBegin();
                        m_AnimationPathExtraData["end"] = GetPathAnimationEnd();
                        m_AnimationPathExtraData["duration"] = GetPathAnimationDuration();
                        m_AnimationPathExtraData["height"] = GetPathAnimationHeight();

                        // Start begins the path. After it, IsAnimationPathComplete and
                        // GetAnimationPathProgress can be queried.
                        m_pAnimationPath = JTrajectoryPathFactory.Instance.Create(GetPathAnimationType(), m_AnimationPathExtraData);
                        m_pAnimationPath.Start();

                        m_pController.SetActive(true);
                        m_pController.SetState(EProjectileState.Start);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Does nothing once the GameObject is gone. Otherwise each property is written only when its
    /// source differs from the stored value.
    /// </summary>
    protected override void AutoUpdate(float dt)
    {
        if (UnityGameObject == null) return;

        if (m_pController.GetLogicPosition() != m_Position.CurrentValue)
        {
            Vector3 vPos = m_pController.GetLogicPosition();
            vPos = JMathHelper.Round(vPos);

            m_Position.SetValue(vPos);
        }

        if (UnityGameObject.transform.rotation != m_Orientation.CurrentValue)
        {
            // Orientation is stored only when IsEqualQuaternion finds the rotations further apart
            // than RotationThreshold. The transform is snapped with FixedMath first, so the stored
            // value matches the scene.
            if (!JMathHelper.IsEqualQuaternion(UnityGameObject.transform.rotation, m_Orientation.CurrentValue, RotationThreshold))
            {
                UnityGameObject.transform.rotation =  JMathHelper.FixedMath(UnityGameObject.transform.rotation);
                m_Orientation.SetValue(UnityGameObject.transform.rotation);
            }
        }
    }
    /// <summary>
    /// Shared by all projectiles and refilled by each animation-path spawn before the factory call.
    /// </summary>
    static Dictionary<string, object> m_AnimationPathExtraData = new Dictionary<string, object>();

	#region BallisticMotion interface
    /// <summary>
    /// The two methods below throw when this returns false.
    /// </summary>
    public bool IsInAnimationPathMode()
    {
        return (m_pAnimationPath != null);
    }
    public bool IsAnimationPathComplete()
    {
        if (!IsInAnimationPathMode()) throw new System.Exception("Projectile not in AnimationPath Mode");

        return m_pAnimationPath.IsComplete();
    }
    public float GetAnimationPathProgress()
    {
        if (!IsInAnimationPathMode()) throw new System.Exception("Projectile not in AnimationPath Mode");

        return m_pAnimationPath.GetProgress();
    }
	#endregion

    public override Dictionary<string, object> GetObjectCurrentValue()
    {
        Dictionary<string, object> result = base.GetObjectCurrentValue();

        // Adds a Mode entry to the base values: PathAnimation when a trajectory path exists,
        // otherwise Normal.
        result["Mode"] = IsInAnimationPathMode() ? "PathAnimation" : "Normal";

        return result;
    }

    /// <summary>
    /// Reports the controller's state, for example Start right after a spawn action.
    /// </summary>
    public EProjectileState GetProjectileLifeCircle()
    {
        return m_pController.GetState();
    }

    #region Controller (Spawn/Unspawn)

    /// <summary>
    /// Toggles the controller's GameObject instead of calling the base implementation.
    /// </summary>
    public override void SetActive(bool value)
    {
        m_pController.gameObject.SetActive( value );
    }
    #endregion
}
