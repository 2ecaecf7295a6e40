/*
 * Holds the numbers for one level of a skill: area size and cast range, an effect ID, stun time
 * and particle, damage range and amount, scan mode, particle IDs, and projectile timeout and ID.
 * It has no logic; values are set through its properties, and instances are listed per skill in
 * CSkillComponentData.ListSkillLevelData.
 */
using System;

public class CSkillLevelData
{
    private int m_Level;
    // Area
    private float m_Size;
    private float m_CastRange;
    // Effect
    private UInt16 m_ID;
    // ControlMechanic
    private float m_StunTime;
    private string m_StunParticle;
    // Damage
    private float m_Range;
    /// <summary>
    /// Damage and the ID fields are UInt16, so each holds only 0 to 65535.
    /// </summary>
    private UInt16 m_Damage;
    // Cast Ability -- other target selector
    private UInt16 m_ScanMode;
    // Particle
    private UInt16 m_PartilceID;
    // Particle profile
    private UInt16 m_ParticleIDProfile;
    // Projectile
    private float m_Timeout;
    private UInt16 m_IDProjectile;

    public CSkillLevelData() { }

    //getter setter
    public int Level { get { return m_Level; } set { m_Level = value; } }
    public float Size { get { return m_Size; } set { m_Size = value; } }
    public float CastRange { get { return m_CastRange; } set { m_CastRange = value; } }
    public UInt16 ID { get { return m_ID; } set { m_ID = value; } }
    // ControlMechanic
    public float StunTime { get { return m_StunTime; } set { m_StunTime = value; } }
    public string StunParticle { get { return m_StunParticle; } set { m_StunParticle = value; } }
    // Damage
    public float Range { get { return m_Range; } set { m_Range = value; } }
    public UInt16 Damage { get { return m_Damage; } set { m_Damage = value; } }
    // Cast Ability -- other target selector
    public UInt16 ScanMode { get { return m_ScanMode; } set { m_ScanMode = value; } }
    // Particle
    public UInt16 PartilceID { get { return m_PartilceID; } set { m_PartilceID = value; } }
    // Particle profile
    public UInt16 ParticleIDProfile { get { return m_ParticleIDProfile; } set { m_ParticleIDProfile = value; } }
    // Projectile
    public float Timeout { get { return m_Timeout; } set { m_Timeout = value; } }
    public UInt16 IDProjectile { get { return m_IDProjectile; } set { m_IDProjectile = value; } }
}
