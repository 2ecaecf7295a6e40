/*
 * Heals the buff's owner by a percentage of each damage it takes, per element, for "BuffTime"
 * seconds. InitBuff parses the percent, eight per-element trigger flags and the caster and target
 * ids. InstanceBuff subscribes OnAttacked to the target's attack event, and StopBuff unsubscribes
 * it. OnAttacked walks the damage split by element and heals for each element whose flag is
 * enabled, and the target's death ends the buff early.
 */
using UnityEngine;
using System.Collections.Generic;

using MOBA;

public class CBuffHealHPEachTimeBeBeatenByPercentDamage  : CBuffBase
{
    /// <summary>
    /// 持续时间
    /// </summary>
    private float   m_fBuffTime;    
    
    /// <summary>
    /// 施法者
    /// </summary>
    private ushort  m_nCasterID;
    
    /// <summary>
    /// 目标
    /// </summary>
    private ushort  m_nTargetID;
    
    /// <summary>
    /// 获取Buff的角色
    /// </summary>
    private CCharacter m_pCasterBuff;
    
    /// <summary>
    /// 受到Buff影响的角色
    /// </summary>
    private CCharacter m_pTargetBuff;

    /// <summary>
    /// 要回复的HP百分比
    /// </summary>
    private float m_fHealPercent;    
    
    /// <summary>
    /// Per-element switches read from the config; only the value 1 enables healing for that
    /// element, and any other value leaves it off.
    /// </summary>
    private ushort      m_nIsTriggerDamageAracene;        
    private ushort      m_nIsTriggerDamageDarkness;        
    private ushort      m_nIsTriggerDamageFire;        
    private ushort      m_nIsTriggerDamageIce;        
    private ushort      m_nIsTriggerDamageLight;        
    private ushort      m_nIsTriggerDamageLightning;        
    private ushort      m_nIsTriggerDamagePhysic;        
    private ushort      m_nIsTriggerDamagePoison;        
    
    public CBuffHealHPEachTimeBeBeatenByPercentDamage( CCharacter character, int id, System.Collections.Generic.Dictionary<string, object> values )
    : base( character, id, values )
    {        
    }    
    
    public override void InitBuff()
    {        
        string sKey = string.Empty;
        // Keys are read in order. A missing or unparsable key throws into the empty catch, so
        // every field after it keeps its default (0 or null), including the caster and target
        // lookups.
        try
        {
            sKey = "BuffTime";
            m_fBuffTime = float.Parse( Values[ "BuffTime" ].ToString() );
             
            sKey = "HealPercent";
            // Stored as a fraction: a "HealPercent" of 20 becomes 0.2.
            m_fHealPercent = float.Parse( Values[ "HealPercent" ].ToString() ) / 100f;

            sKey = "IsTriggerDamageAracene";
            m_nIsTriggerDamageAracene = ushort.Parse(Values[sKey].ToString());
            sKey = "IsTriggerDamageDarkness";
            m_nIsTriggerDamageDarkness = ushort.Parse(Values[sKey].ToString());
            sKey = "IsTriggerDamageFire";
            m_nIsTriggerDamageFire = ushort.Parse(Values[sKey].ToString());
            sKey = "IsTriggerDamageIce";
            m_nIsTriggerDamageIce = ushort.Parse(Values[sKey].ToString());
            sKey = "IsTriggerDamageLight";
            m_nIsTriggerDamageLight = ushort.Parse(Values[sKey].ToString());
            sKey = "IsTriggerDamageLightning";
            m_nIsTriggerDamageLightning = ushort.Parse(Values[sKey].ToString());
            sKey = "IsTriggerDamagePhysic";
            m_nIsTriggerDamagePhysic = ushort.Parse(Values[sKey].ToString());
            sKey = "IsTriggerDamagePoison";
            m_nIsTriggerDamagePoison = ushort.Parse(Values[sKey].ToString());

            sKey = "Caster";
            m_nCasterID = ushort.Parse( Values[ "Caster" ].ToString() );

            sKey = "Target";
            m_nTargetID = ushort.Parse( Values[ "Target" ].ToString() );        
            
            m_pCasterBuff = CEntityManager.Instance.FindEntityByUDID( m_nCasterID ) as CCharacter;
            m_pTargetBuff = CEntityManager.Instance.FindEntityByUDID( m_nTargetID ) as CCharacter;        
        }
        catch( System.Exception )
        {     
        }
    }
    
    public override void InstanceBuff()
    {        
        buffTimer.SetCountDown( m_fBuffTime );

        // Subscribed once per instancing; the matching unsubscribe in StopBuff is what stops the
        // heals after the buff ends.
        m_pTargetBuff.OnAttacked += OnAttacked;
    }
    
    public override void UpgradeBuff()
    {        
    }
    
    public override void UpdateBuff( float deltaTime )
    {        
        buffTimer.Update( deltaTime );
        // Death is checked on the target, the character whose attack event is subscribed.
        if( buffTimer.IsJustDone() || m_pTargetBuff.IsAlive() == false )
        {            
            eState = CBuffBase.EBuffState.Stop;            
        }
    }
    
    public override void StopBuff()
    {
        // The null guard lets StopBuff run even if the target lookup in InitBuff failed.
        if( m_pTargetBuff != null )
        {
            m_pTargetBuff.OnAttacked -= OnAttacked;
        }
    }
    
    public override void DestroyBuff()
    {
    }

    /// <summary>
    /// Each entry of dicDamage is one element's share of a hit. Entries are handled independently,
    /// so a hit with both fire and physical damage can heal twice.
    /// </summary>
    private void OnAttacked(CEntity character, EHitType hitType, Dictionary<EElemental, ushort> dicDamage)
    {
        // An empty dictionary heals nothing.
        foreach (var item in dicDamage)
        {
            EElemental type = item.Key;
            ushort value = item.Value;


            // Rounded to the nearest integer: 130 fire damage at 0.2 heals 26. It is computed for
            // each entry even when that element's flag is off.
            int value2 = Mathf.RoundToInt(value * m_fHealPercent);

            switch (type)
            {
                case EElemental.Arcane:
                    if (m_nIsTriggerDamageAracene == 1)
                    {
                        // Heals Character, the buff's owner, with itself as the source.
                        Character.ApplyHeal(Character, value2);
                    }
                    break;
                case EElemental.Darkness:
                    if (m_nIsTriggerDamageDarkness == 1)
                    {
                        Character.ApplyHeal(Character, value2);
                    }
                    break;
                case EElemental.Fire:
                    if (m_nIsTriggerDamageFire == 1)
                    {
                        Character.ApplyHeal(Character, value2);
                    }
                    break;
                case EElemental.Ice:
                    if (m_nIsTriggerDamageIce == 1)
                    {
                        Character.ApplyHeal(Character, value2);
                    }
                    break;
                case EElemental.Light:
                    if (m_nIsTriggerDamageLight == 1)
                    {
                        Character.ApplyHeal(Character, value2);
                    }
                    break;
                case EElemental.Lightning:
                    if (m_nIsTriggerDamageLightning == 1)
                    {
                        Character.ApplyHeal(Character, value2);
                    }
                    break;
                case EElemental.Physical:
                    if (m_nIsTriggerDamagePhysic == 1)
                    {
                        Character.ApplyHeal(Character, value2);
                    }
                    break;
                case EElemental.Poison:
                    if (m_nIsTriggerDamagePoison == 1)
                    {
                        Character.ApplyHeal(Character, value2);
                    }
                    break;
                // Elements outside the eight listed never heal.
                default:
                    break;
            }
        }
    }
}
