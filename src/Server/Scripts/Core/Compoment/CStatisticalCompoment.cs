/*
 * Counts the normal and AoE-normal attacks a character makes and receives, through its OnAttack
 * and OnAttacked events. It also keeps one change flag per field. LateUpdate clears the flags, so
 * HasChange is true only for fields that changed since the last LateUpdate. The constructor needs
 * a CCharacter, because a null Entity fails at the event subscriptions.
 */
using System.Collections.Generic;
using MOBA;

public class CStatisticalCompoment
{
    /// <summary>
    /// Indexed by ECharacterStaticalField cast to int, so with two slots only field values 0 and 1
    /// fit.
    /// </summary>
    bool[] m_pStaticalFieldChangeFlag = new bool[2];
    //==============================================
    public CStatisticalCompoment(CEntity entity)
    {
        Entity = entity as CCharacter;
        NumberOfNormalAttack = 0;
        NumberOfNormalAttacked = 0;
        Entity.OnAttack += Entity_OnAttack;
        Entity.OnAttacked += Entity_OnAttacked;
    }
    //================= Properties
    public CCharacter Entity { get; set; }
    public ushort NumberOfNormalAttack { get; set; }
    public ushort NumberOfNormalAttacked { get; set; }

    public void LateUpdate()
    {
        for (int i = 0; i < m_pStaticalFieldChangeFlag.Length; i++)
            m_pStaticalFieldChangeFlag[i] = false;
    }
    void SetChangeFlag(ECharacterStaticalField field)
    {
        m_pStaticalFieldChangeFlag[(int)field] = true;
    }

    void Entity_OnAttack(CEntity entity, EHitType type)
    {
        // Normal and AoE-normal attacks both count toward the same field; other hit types are
        // ignored.
        if (type == EHitType.Normal)
        {
            NumberOfNormalAttack++;
            SetChangeFlag(ECharacterStaticalField.NumberOfNormalAttack);
        }
        else if (type == EHitType.AoeNormal)
        {
            NumberOfNormalAttack++;
            SetChangeFlag(ECharacterStaticalField.NumberOfNormalAttack);
        }
    }
    void Entity_OnAttacked(CEntity character, EHitType hitType, Dictionary<EElemental, ushort> dicDamage)
    {
        // Only the hit type is checked; the damage dictionary is not read.
        if (hitType == EHitType.Normal)
        {
            NumberOfNormalAttacked++;
            SetChangeFlag(ECharacterStaticalField.NumberOfNormalAttacked);
        }
        else if (hitType == EHitType.AoeNormal)
        {
            NumberOfNormalAttacked++;
            SetChangeFlag(ECharacterStaticalField.NumberOfNormalAttacked);
        }
    }
    public ushort GetStatical(ECharacterStaticalField field)
    {
        switch (field)
        {
            case ECharacterStaticalField.NumberOfNormalAttack:
                return NumberOfNormalAttack;
            case ECharacterStaticalField.NumberOfNormalAttacked:
                return NumberOfNormalAttacked;
        }

        // Any other field reports 0.
        return 0;
    }

    public bool HasChange(ECharacterStaticalField field)
    {
        return m_pStaticalFieldChangeFlag[(int)field];
    }

    /// <summary>
    /// Clears both the counts and the change flags. LateUpdate clears only the flags.
    /// </summary>
    public void Reset()
    {
        NumberOfNormalAttack = 0;
        NumberOfNormalAttacked = 0;

        for (int i = 0; i < m_pStaticalFieldChangeFlag.Length; i++)
            m_pStaticalFieldChangeFlag[i] = false;
    }
}
