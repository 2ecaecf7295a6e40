/*
 * Holds a character's fixed description (identifiers, element, attack and character type, FSM and
 * behaviour-tree sources, skill ids) and its numeric stats, each kept in a named JObjectProperties
 * object. Get/Set pairs wrap those objects, and several of them clamp or floor values, so a read
 * can differ from what was written. Per-element stats go through switches on EElemental. Level and
 * quality bonus tables are kept as 1-based lists of key/value maps. ApplyLevelup turns one level
 * table into modifiers, using GetAttribute to map EEntityDataFields names to the live property
 * objects. Clone builds a copy by feeding each getter's result into the matching setter.
 */
using System;
using System.Collections.Generic;
using JNetworkLayer;
using MOBA;
using UnityEngine;

/// <summary>
/// The stat fields are public, so code can write them directly and skip the clamping that some
/// setters apply. A direct write and a setter write of the same number can therefore leave
/// different stored values, for example a critical chance of 1.5 written straight into the property
/// instead of through SetChanceCritical.
/// </summary>
public class CCharacterData : CEntityData {

    #region FIELDS

    // Characteristics
    public string _ID;
    public string _avatarID;
    public string _Model;
    public string _name;
    public EElemental _elemental;
    public ECharacterAttackType _characterAttackType;
    public ECharacterType _characterType;
    
    /// <summary>
    /// _srcFSM and _behaviourTree are plain strings and start empty. This class only stores and
    /// returns them; it never loads, checks or resolves them.
    /// </summary>
    public string _srcFSM;
    public string _behaviourTree;
    /// <summary>
    /// SetSkillID stores the list reference it is given, and Clone passes the same reference to the
    /// copy. A skill id added to one instance's list therefore also appears in the clone's list.
    /// </summary>
    public List<uint> _skillID;

    // Body Attributes
    public JObjectProperties<float> _bodyRadius;
    /// <summary>
    /// GetAttribute has no case for _sight, so a level bonus table cannot change it; ApplyLevelup
    /// would log and skip such a key. The same holds for _HPRegenOnNewPiece, _furyRegenOnNewPiece
    /// and _furyChargeForEveryLastHit.
    /// </summary>
    public JObjectProperties<float> _sight;

    // Health
    public JObjectProperties<float> _HP;
    public JObjectProperties<float> _HPRegen;
    public JObjectProperties<float> _HPRegenOnNewPiece;

    // Fury
    public JObjectProperties<float> _furyMax;
    public JObjectProperties<float> _furyRegen;
    public JObjectProperties<float> _furyRegenOnNewPiece;
    public JObjectProperties<float> _furyChargeForEveryAttack;
    public JObjectProperties<float> _furyChargeForEveryPercentHPLost;
    public JObjectProperties<float> _furyChargeForEveryLastHit;


    // Attack Attributes
    public JObjectProperties<float> _attackRange;
    public JObjectProperties<float> _healingPower;
    public JObjectProperties<float> _lifeStealPower;
    public JObjectProperties<float> _baseAttackTime;
    public JObjectProperties<float> _delayAttackTime;
    /// <summary>
    /// _aoeRange is a ushort property and _isNormalHitAOE is a bool property. GetAttribute returns
    /// only JObjectProperties&lt;float&gt;, so it cannot return either of these, and level tables
    /// can never modify them.
    /// </summary>
    public JObjectProperties<ushort> _aoeRange;
    public JObjectProperties<bool> _isNormalHitAOE;
    // Speed
    public JObjectProperties<float> _attackSpeed;
    /// <summary>
    /// These bounds only take effect when GetAttackSpeed is read; SetAttackSpeed stores any value
    /// unchecked. Both bounds start at 0.
    /// </summary>
    public JObjectProperties<float> _attackSpeedMax;
    public JObjectProperties<float> _attackSpeedMin;

    // Movement
    public JObjectProperties<float> _movementSpeed;
    public JObjectProperties<float> _movementSpeedMax;
    public JObjectProperties<float> _movementSpeedMin;
    /// <summary>
    /// The movement power trio are the only numeric stats whose constructor default is 1 rather
    /// than 0.
    /// </summary>
    public JObjectProperties<float> _movementPower;
    public JObjectProperties<float> _movementPowerMax;
    public JObjectProperties<float> _movementPowerMin;

    // Effect Probability
    public JObjectProperties<float> _chance_Accuracy;
    public JObjectProperties<float> _chance_Evasion;
    public JObjectProperties<float> _chance_Critical;
    public JObjectProperties<float> _chance_LifeSteal;
    public JObjectProperties<float> _chance_PierceRes;
    public JObjectProperties<float> _chance_PierceShield;

    // Skill Attributes
    public JObjectProperties<float> _skillPower_Physical;
    public JObjectProperties<float> _skillPower_Fire;
    public JObjectProperties<float> _skillPower_Ice;
    public JObjectProperties<float> _skillPower_Lightning;
    public JObjectProperties<float> _skillPower_Poison;
    public JObjectProperties<float> _skillPower_Darkness;
    public JObjectProperties<float> _skillPower_Arcane;
    public JObjectProperties<float> _skillPower_Light;

    // Attributes (1-10) tick-based 
     public JObjectProperties<float> _damage_Physical;
     public JObjectProperties<float> _damage_Fire;
     public JObjectProperties<float> _damage_Ice;
     public JObjectProperties<float> _damage_Lightning;
     public JObjectProperties<float> _damage_Poison;
     public JObjectProperties<float> _damage_Darkness;
     public JObjectProperties<float> _damage_Arcane;
     public JObjectProperties<float> _damage_Light;

    //  Attributes (0-..) tick-based , this is added by _damage
     public JObjectProperties<float> _damagePower_Physical;
     public JObjectProperties<float> _damagePower_Fire;
     public JObjectProperties<float> _damagePower_Ice;
     public JObjectProperties<float> _damagePower_Lightning;
     public JObjectProperties<float> _damagePower_Poison;
     public JObjectProperties<float> _damagePower_Darkness;
     public JObjectProperties<float> _damagePower_Arcane;
     public JObjectProperties<float> _damagePower_Light;

    //  CriticalPower(2-...) tick-based , this is added by _damage
     public JObjectProperties<float> _criticalPower_Physical;
     public JObjectProperties<float> _criticalPower_Fire;
     public JObjectProperties<float> _criticalPower_Ice;
     public JObjectProperties<float> _criticalPower_Lightning;
     public JObjectProperties<float> _criticalPower_Poison;
     public JObjectProperties<float> _criticalPower_Darkness;
     public JObjectProperties<float> _criticalPower_Arcane;
     public JObjectProperties<float> _criticalPower_Light;

    //  Resistance Attributes
     public JObjectProperties<float> _resistance_Physical;
     public JObjectProperties<float> _resistance_Fire;
     public JObjectProperties<float> _resistance_Ice;
     public JObjectProperties<float> _resistance_Lightning;
     public JObjectProperties<float> _resistance_Poison;
     public JObjectProperties<float> _resistance_Darkness;
     public JObjectProperties<float> _resistance_Arcane;
     public JObjectProperties<float> _resistance_Light;

    //  Attributes (0-100) tick-based % , percentage will be added and then multiplied ex: 2% * 4 = 8%
     public JObjectProperties<float> _counterResistance_Physical;
     public JObjectProperties<float> _counterResistance_Fire;
     public JObjectProperties<float> _counterResistance_Ice;
     public JObjectProperties<float> _counterResistance_Lightning;
     public JObjectProperties<float> _counterResistance_Poison;
     public JObjectProperties<float> _counterResistance_Darkness;
     public JObjectProperties<float> _counterResistance_Arcane;
     public JObjectProperties<float> _counterResistance_Light;

     public JObjectProperties<float> _defence;
     /// <summary>
     /// _resistancePower and _resistanceFactor are shared by all elements. Their product is added
     /// to every element's resistance in GetRealResistance.
     /// </summary>
     public JObjectProperties<float> _resistancePower;
     public JObjectProperties<float> _resistanceFactor;

    //  Attributes (0-..) tick-based
     public JObjectProperties<float> _shield_Physic;
     public JObjectProperties<float> _shield_Fire;
     public JObjectProperties<float> _shield_Ice;
     public JObjectProperties<float> _shield_Lightning;
     public JObjectProperties<float> _shield_Poison;
     public JObjectProperties<float> _shield_Darkness;
     public JObjectProperties<float> _shield_Arcane;
     public JObjectProperties<float> _shield_Light;

     public string _characterRole;

    // Settings only, Operational
     List<Dictionary<string,object>> m_ListLevelBonusData;
     List<Dictionary<string,object>> m_ListQualityBonusData;

     /// <summary>
     /// -1 means ApplyLevelup has not run yet. Because no real call passes -1 for both, the first
     /// call never hits the "already applied" early return. Clone does not copy these two fields,
     /// so a clone starts at -1 again.
     /// </summary>
     private int charLevel;
     private int charStar;
    #endregion

    /// <summary>
    /// Builds every property with its name string and a default value. Text fields start empty, the
    /// element is Unknown, the type is Melee Hero, and the bonus lists are empty. Every numeric
    /// stat starts at 0 except the three movement power properties, which start at 1.
    /// </summary>
    public CCharacterData() {
        this._ID = string.Empty;
        this._avatarID = string.Empty;
        this._Model = string.Empty;
        this._name = string.Empty;
        this._elemental = EElemental.Unknown;
        this._characterAttackType = ECharacterAttackType.Melee;
        this._characterType = ECharacterType.Hero;
        this._srcFSM = string.Empty;
        this._behaviourTree = string.Empty;
        this._skillID = new List<uint>();

        this._bodyRadius = new JObjectProperties<float>("BodyRadius", 0f);
        this._sight = new JObjectProperties<float>("Sight", 0f);

        this._HP = new JObjectProperties<float>("HP", 0f);
        this._HPRegen = new JObjectProperties<float>("HPRegen", 0f);
        this._HPRegenOnNewPiece = new JObjectProperties<float>("HPRegenOnNewPiece", 0f);

        this._furyMax = new JObjectProperties<float>("FuryMax", 0f);
        this._furyRegen = new JObjectProperties<float>("FuryRegen", 0f);
        this._furyRegenOnNewPiece = new JObjectProperties<float>("FuryRegenOnNewPiece", 0f);
        this._furyChargeForEveryAttack = new JObjectProperties<float>("FuryChargeForEveryAttack", 0f);
        this._furyChargeForEveryPercentHPLost = new JObjectProperties<float>("FuryChargeForEveryPercentHPLost", 0f);
        this._furyChargeForEveryLastHit = new JObjectProperties<float>("FuryChargeForEveryLastHit", 0f);
        
        this._attackRange = new JObjectProperties<float>("AttackRange", 0f);
        this._healingPower = new JObjectProperties<float>("HealingPower", 0f);
        this._baseAttackTime = new JObjectProperties<float>("BaseAttackTime", 0f);
        this._delayAttackTime = new JObjectProperties<float>("DelayAttackTime", 0f);
        this._aoeRange = new JObjectProperties<ushort>("AoeRange", 0);
        this._isNormalHitAOE = new JObjectProperties<bool>("IsNormalHitAOE", false);
        this._lifeStealPower = new JObjectProperties<float>("LifeStealPower", 0f);
        
        // Because the min and max also start at 0, a fresh instance's GetAttackSpeed returns 0 no
        // matter what SetAttackSpeed stores. For example, a stored 1.2 gives Max(1.2, 0) = 1.2,
        // then Min(1.2, 0) = 0. The max must be set before the speed reads back.
        this._attackSpeed = new JObjectProperties<float>("AttackSpeed", 0f);
        this._attackSpeedMax = new JObjectProperties<float>("AttackSpeedMax", 0f);
        this._attackSpeedMin = new JObjectProperties<float>("AttackSpeedMin", 0f);

        this._movementSpeed = new JObjectProperties<float>("MovementSpeed", 0f);
        this._movementSpeedMax = new JObjectProperties<float>("MovementSpeedMax", 0f);
        this._movementSpeedMin = new JObjectProperties<float>("MovementSpeedMin", 0f);
        // With the min and max both starting at 1, GetMovementPower reads 1 for any stored value
        // until the bounds are changed. A stored 1.5 gives Max(1.5, 1) = 1.5, then Min(1.5, 1) =
        // 1.
        this._movementPower = new JObjectProperties<float>("MovementPower", 1f);
        this._movementPowerMax = new JObjectProperties<float>("MovementPowerMax", 1f);
        this._movementPowerMin = new JObjectProperties<float>("MovementPowerMin", 1f);

        this._chance_Accuracy = new JObjectProperties<float>("Chance_Accuracy", 0f);
        this._chance_Evasion = new JObjectProperties<float>("Chance_Evasion", 0f);
        this._chance_Critical = new JObjectProperties<float>("Chance_Critical", 0f);
        this._chance_LifeSteal = new JObjectProperties<float>("Chance_LifeSteal", 0f);
        this._chance_PierceRes = new JObjectProperties<float>("Chance_PierceRes", 0f);
        this._chance_PierceShield = new JObjectProperties<float>("Chance_PierceShield", 0f);
        
        this._skillPower_Physical = new JObjectProperties<float>("SkillPower_Physical", 0f);
        this._skillPower_Fire = new JObjectProperties<float>("SkillPower_Fire", 0f);
        this._skillPower_Ice = new JObjectProperties<float>("SkillPower_Ice", 0f);
        this._skillPower_Lightning = new JObjectProperties<float>("SkillPower_Lightning", 0f);
        this._skillPower_Poison = new JObjectProperties<float>("SkillPower_Poison", 0f);
        this._skillPower_Darkness = new JObjectProperties<float>("SkillPower_Darkness", 0f);
        this._skillPower_Arcane = new JObjectProperties<float>("SkillPower_Arcane", 0f);
        this._skillPower_Light = new JObjectProperties<float>("SkillPower_Light", 0f);

        this._damage_Physical = new JObjectProperties<float>("Damage_Physical", 0f);
        this._damage_Fire = new JObjectProperties<float>("Damage_Fire", 0f);
        this._damage_Ice = new JObjectProperties<float>("Damage_Ice", 0f);
        this._damage_Lightning = new JObjectProperties<float>("Damage_Lightning", 0f);
        this._damage_Poison = new JObjectProperties<float>("Damage_Poison", 0f);
        this._damage_Darkness = new JObjectProperties<float>("Damage_Darkness", 0f);
        this._damage_Arcane = new JObjectProperties<float>("Damage_Arcane", 0f);
        this._damage_Light = new JObjectProperties<float>("Damage_Light", 0f);

        this._damagePower_Physical = new JObjectProperties<float>("DamagePower_Physical", 0f);
        this._damagePower_Fire = new JObjectProperties<float>("DamagePower_Fire", 0f);
        this._damagePower_Ice = new JObjectProperties<float>("DamagePower_Ice", 0f);
        this._damagePower_Lightning = new JObjectProperties<float>("DamagePower_Lightning", 0f);
        this._damagePower_Poison = new JObjectProperties<float>("DamagePower_Poison", 0f);
        this._damagePower_Darkness = new JObjectProperties<float>("DamagePower_Darkness", 0f);
        this._damagePower_Arcane = new JObjectProperties<float>("DamagePower_Arcane", 0f);
        this._damagePower_Light = new JObjectProperties<float>("DamagePower_Light", 0f);

        // These name strings differ from the field names (criticalPower against
        // DamageCriticalPower). Anything that looks properties up by name must use the string
        // given here.
        this._criticalPower_Physical = new JObjectProperties<float>("DamageCriticalPower_Physical", 0f);
        this._criticalPower_Fire = new JObjectProperties<float>("DamageCriticalPower_Fire", 0f);
        this._criticalPower_Ice = new JObjectProperties<float>("DamageCriticalPower_Ice", 0f);
        this._criticalPower_Lightning = new JObjectProperties<float>("DamageCriticalPower_Lightning", 0f);
        this._criticalPower_Poison = new JObjectProperties<float>("DamageCriticalPower_Poison", 0f);
        this._criticalPower_Darkness = new JObjectProperties<float>("DamageCriticalPower_Darkness", 0f);
        this._criticalPower_Arcane = new JObjectProperties<float>("DamageCriticalPower_Arcane", 0f);
        this._criticalPower_Light = new JObjectProperties<float>("DamageCriticalPower_Light", 0f);

        this._resistance_Physical = new JObjectProperties<float>("Resistance_Physical", 0f);
        this._resistance_Fire = new JObjectProperties<float>("Resistance_Fire", 0f);
        this._resistance_Ice = new JObjectProperties<float>("Resistance_Ice", 0f);
        this._resistance_Lightning = new JObjectProperties<float>("Resistance_Lightning", 0f);
        this._resistance_Poison = new JObjectProperties<float>("Resistance_Poison", 0f);
        this._resistance_Darkness = new JObjectProperties<float>("Resistance_Darkness", 0f);
        this._resistance_Arcane = new JObjectProperties<float>("Resistance_Arcane", 0f);
        this._resistance_Light = new JObjectProperties<float>("Resistance_Light", 0f);

        this._counterResistance_Physical = new JObjectProperties<float>("CounterResistance_Physical", 0f);
        this._counterResistance_Fire = new JObjectProperties<float>("CounterResistance_Fire", 0f);
        this._counterResistance_Ice = new JObjectProperties<float>("CounterResistance_Ice", 0f);
        this._counterResistance_Lightning = new JObjectProperties<float>("CounterResistance_Lightning", 0f);
        this._counterResistance_Poison = new JObjectProperties<float>("CounterResistance_Poison", 0f);
        this._counterResistance_Darkness = new JObjectProperties<float>("CounterResistance_Darkness", 0f);
        this._counterResistance_Arcane = new JObjectProperties<float>("CounterResistance_Arcane", 0f);
        this._counterResistance_Light = new JObjectProperties<float>("CounterResistance_Light", 0f);

        this._defence = new JObjectProperties<float>("Defence", 0f);
        this._resistancePower = new JObjectProperties<float>("ResistancePower", 0f);
        this._resistanceFactor = new JObjectProperties<float>("ResistanceFactor", 0f);

        // The field name ends in Physic, but the property is named Shield_Physical, matching the
        // other seven shield names.
        this._shield_Physic = new JObjectProperties<float>("Shield_Physical", 0f);
        this._shield_Fire = new JObjectProperties<float>("Shield_Fire", 0f);
        this._shield_Ice = new JObjectProperties<float>("Shield_Ice", 0f);
        this._shield_Lightning = new JObjectProperties<float>("Shield_Lightning", 0f);
        this._shield_Poison = new JObjectProperties<float>("Shield_Poison", 0f);
        this._shield_Darkness = new JObjectProperties<float>("Shield_Darkness", 0f);
        this._shield_Arcane = new JObjectProperties<float>("Shield_Arcane", 0f);
        this._shield_Light = new JObjectProperties<float>("Shield_Light", 0f);

        this._characterRole = string.Empty;

        // Both lists are created empty here. The Add methods also recreate a list if it has been
        // set to null.
        m_ListLevelBonusData = new List<Dictionary<string, object>>();
        m_ListQualityBonusData = new List<Dictionary<string, object>>();

        // Both start at -1, meaning "no level applied yet", so ApplyLevelup's repeat check cannot
        // match on the first call.
        charLevel = -1;
        charStar = -1;
    }

    #region FIELD READ/WRITE FUNCTIONS/METHODS
    #region ID
    public string GetID() {
        return this._ID;
    }

    public void SetID(string value) {
        this._ID = value;
    }
    #endregion

    #region Avatar ID
    public string GetAvatarID() {
        return this._avatarID;
    }

    public void SetAvatarID(string value) {
        this._avatarID = value;
    }
    #endregion

    #region Name
    public string GetName() {
        return this._name;
    }

    public void SetName(string value) {
        this._name = value;
    }
    #endregion

    #region Model
    public string GetModel() {
        return this._Model;
    }

    public void SetModel(string value) {
        this._Model = value;
    }
    #endregion

    #region Elemental
    /// <summary>
    /// The entity elemental..
    /// </summary>
    /// <returns></returns>
    public EElemental GetElemental() {
        return this._elemental;
    }

    /// <summary>
    /// The entity elemental..
    /// </summary>
    /// <param name="value"></param>
    public void SetElemental(EElemental value) {
        this._elemental = value;
    }
    #endregion

    #region CharacterType
    public ECharacterType GetCharacterType() {
        return this._characterType;
    }

    public void SetCharacterType(ECharacterType value) {
        this._characterType = value;
    }
    #endregion

    #region ATTACK TYPE
    public ECharacterAttackType GetCharacterAttackType() {
        return this._characterAttackType;
    }
    public void SetCharacterAttackType(ECharacterAttackType value) {
        this._characterAttackType = value;
    }
    #endregion

    #region FSM
    public string GetFSM() {
        return this._srcFSM;
    }

    public void SetFSM(string value) {
        this._srcFSM = value;
    }
    #endregion

    #region BehaviourTree
    public string GetBehaviourTree() {
        return this._behaviourTree;
    }

    public void SetBehaviourTree(string value) {
        this._behaviourTree = value;
    }
    #endregion

    #region SkillID
    /// <summary>
    /// Returns the stored list itself, not a copy, so callers that change it change this
    /// character's skills.
    /// </summary>
    public List<uint> GetSkillID() {
        return this._skillID;
    }

    public void SetSkillID(List<uint> value) {
        this._skillID = value;
    }
    #endregion

    #region BodyRadius
    /// <summary>
    /// The body radius.
    /// </summary>
    /// <returns></returns>
    public float GetBodyRadius() {
        return this._bodyRadius.CurrentValue;
    }

    /// <summary>
    /// The body radius.
    /// </summary>
    /// <param name="value"></param>
    public void SetBodyRadius(float value) {
        this._bodyRadius.SetValue(value);
    }
    #endregion

    #region Sight
    /// <summary>
    /// The sight.
    /// </summary>
    /// <returns></returns>
    public float GetSight() {
        return this._sight.CurrentValue;
    }

    /// <summary>
    /// The sight.
    /// </summary>
    /// <param name="value"></param>
    public void SetSight(float value) {
        this._sight.SetValue(value);
    }
    #endregion

    #region HP
    /// <summary>
    /// The max HP.
    /// </summary>
    /// <returns></returns>
    public float GetHP() {
        return this._HP.CurrentValue;
    }

    /// <summary>
    /// The max HP.
    /// </summary>
    /// <param name="value"></param>
    public void SetHP(float value) {
        this._HP.SetValue(value);
    }
    #endregion

    #region HPRegen
    /// <summary>
    /// The timed healing per second.
    /// </summary>
    /// <returns></returns>
    public float GetHPRegen() {
        return this._HPRegen.CurrentValue;
    }

    /// <summary>
    /// The timed healing per second.
    /// </summary>
    /// <param name="value"></param>
    public void SetHPRegen(float value) {
        this._HPRegen.SetValue(value);
    }
    #endregion

    #region HPRegenOnNewPiece
    /// <summary>
    /// Whenever entity is progressing into new arena with various bonusess. this will generate incremental value on this.
    /// </summary>
    /// <returns></returns>
    public float GetHPRegenOnNewPiece()
    {
        return this._HPRegenOnNewPiece.CurrentValue;
    }

    /// <summary>
    /// Whenever entity is progressing into new arena with various bonusess. this will generate incremental value on this.
    /// </summary>
    /// <param name="value"></param>
    public void SetHPRegenOnNewPiece(float value)
    {
        this._HPRegenOnNewPiece.SetValue(value);
    }
    #endregion

    #region Fury
    /// <summary>
    /// Fury (FEVER) to this entity you can use skill on cost of Fury.
    /// </summary>
    /// <returns></returns>
    public float GetFury() {
        // Reads the maximum fury property, as there is no other fury field here. SetFury likewise
        // writes the maximum.
        return this._furyMax.CurrentValue;
    }

    /// <summary>
    /// Fury (FEVER) to this entity , whenever it is being used, 
    /// you can use skill on cost of Fury.
    /// </summary>
    /// <param name="value"></param>
    public void SetFury(float value) {
        this._furyMax.SetValue(value);
    }
    #endregion

    #region Fury Regen
    /// <summary>
    /// Regen % per ticks Fury for this entity.
    /// Each Entity caracteristic is different.
    /// </summary>
    /// <returns></returns>
    public float GetFuryRegen() {
        return this._furyRegen.CurrentValue;
    }

    /// <summary>
    /// Regen % per ticks Fury for this entity.
    /// Each Entity caracteristic is different.
    /// </summary>
    /// <param name="value"></param>
    public void SetFuryRegen(float value) {
        this._furyRegen.SetValue(value);
    }
    #endregion

    #region Fury RegenOnNewPiece
    /// <summary>
    /// Whenever entity is progressing into new arena with various bonusess. this will generate incremental value on this.
    /// </summary>
    /// <returns></returns>
    public float GetFuryRegenOnNewPiece()
    {
        return this._furyRegenOnNewPiece.CurrentValue;
    }

    /// <summary>
    /// Whenever entity is progressing into new arena with various bonuses. this will generate incremental value on this.
    /// </summary>
    /// <param name="value"></param>
    public void SetFuryRegenOnNewPiece(float value)
    {
        this._furyRegenOnNewPiece.SetValue(value);
    }
    #endregion

    #region Fury Multiplication
    /// <summary>
    /// Fury Multiplication For Each Attack.
    /// Each Entity caracteristic is different.
    /// </summary>
    /// <returns></returns>
    public float GetFuryChargeForEveryAttack()
    {
        return this._furyChargeForEveryAttack.CurrentValue;
    }

    /// <summary>
    /// Fury Multiplication For Each Attack.
    /// Each Entity caracteristic is different.
    /// </summary>
    /// <param name="value"></param>
    public void SetFuryChargeForEveryAttack(float value)
    {
        this._furyChargeForEveryAttack.SetValue(value);
    }
    #endregion

    #region Fury Bonus When HP Lost
    /// <summary>
    /// Fury Multiplication For Each Percent HP lost.
    /// Each Entity caracteristic is different.
    /// </summary>
    /// <returns></returns>
    public float GetFuryChargeForEveryPercentHPLost()
    {
        return this._furyChargeForEveryPercentHPLost.CurrentValue;
    }

    /// <summary>
    /// Fury Multiplication For Each Percent HP lost.
    /// Each Entity caracteristic is different.
    /// </summary>
    /// <param name="value"></param>
    public void SetFuryChargeForEveryPercentHPLost(float value)
    {
        this._furyChargeForEveryPercentHPLost.SetValue(value);
    }
    #endregion

    #region Fury Bonus Last Hit
    /// <summary>
    /// Fury Multiplication For Each Last hit from Wave Unit Dying.
    /// Each Entity caracteristic is different.
    /// </summary>
    /// <returns></returns>
    public float GetFuryChargeForEveryLastHit()
    {
        return this._furyChargeForEveryLastHit.CurrentValue;
    }

    /// <summary>
    /// Fury Multiplication For Each Last hit from Wave Unit Dying.
    /// Each Entity caracteristic is different.
    /// </summary>
    /// <param name="value"></param>
    public void SetFuryChargeForEveryLastHit(float value)
    {
        this._furyChargeForEveryLastHit.SetValue(value);
    }
    #endregion

    #region Elemental + Resistance
    /// <summary>
    /// Combines four stored values into the resistance used for one element: (resistance + power ×
    /// factor) × (1 + counter). For example, resistance 10, power 5, factor 2 and counter 0.5 give
    /// (10 + 10) × 1.5 = 30. For Unknown or any unlisted element, both per-element lookups return
    /// 0, so the result is power × factor.
    /// </summary>
    public float GetRealResistance(EElemental element) {
        float resistance = GetResistance(element);
        float counterResistance = GetCounterResistance(element);
        float resistancePower = GetResistancePower();
        float resistanceFactor = GetResistanceFactor();

        // The addition must come before the multiplication. In the order written, the shared power
        // × factor bonus is also scaled by the counter-resistance. Swapping the two lines would
        // leave that bonus unscaled, giving 10 × 1.5 + 10 = 25 instead of 30 in the example above.
        resistance += resistancePower * resistanceFactor;
        resistance *= 1 + counterResistance;

        return resistance;
    }

    /// <summary>
    /// Maps an element to its resistance property. Any element without a case, such as Unknown,
    /// reads 0 and has no stored slot.
    /// </summary>
    public float GetResistance(EElemental element) {
        switch (element) {
            case EElemental.Physical:
                return this._resistance_Physical.CurrentValue;
            case EElemental.Fire:
                return this._resistance_Fire.CurrentValue;
            case EElemental.Ice:
                return this._resistance_Ice.CurrentValue;
            case EElemental.Lightning:
                return this._resistance_Lightning.CurrentValue;
            case EElemental.Poison:
                return this._resistance_Poison.CurrentValue;
            case EElemental.Darkness:
                return this._resistance_Darkness.CurrentValue;
            case EElemental.Arcane:
                return this._resistance_Arcane.CurrentValue;
            case EElemental.Light:
                return this._resistance_Light.CurrentValue;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Sets the value.
    /// </summary>
    /// <param name="element"></param>
    /// <param name="value"></param>
    public void SetResistance(EElemental element, float value) {
        // An element without a case is silently ignored, so writing a resistance for Unknown
        // stores nothing and reads back 0.
        switch (element) {
            case EElemental.Physical:
                this._resistance_Physical.SetValue(value);
                break;
            case EElemental.Fire:
                this._resistance_Fire.SetValue(value);
                break;
            case EElemental.Ice:
                this._resistance_Ice.SetValue(value);
                break;
            case EElemental.Lightning:
                this._resistance_Lightning.SetValue(value);
                break;
            case EElemental.Poison:
                this._resistance_Poison.SetValue(value);
                break;
            case EElemental.Darkness:
                this._resistance_Darkness.SetValue(value);
                break;
            case EElemental.Arcane:
                this._resistance_Arcane.SetValue(value);
                break;
            case EElemental.Light:
                this._resistance_Light.SetValue(value);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns the raw stored counter-resistance with no clamp. A negative value makes
    /// GetRealResistance's multiplier (1 + counter) smaller than 1.
    /// </summary>
    public float GetCounterResistance(EElemental element) {
        switch (element) {
            case EElemental.Physical:
                return this._counterResistance_Physical.CurrentValue;
            case EElemental.Fire:
                return this._counterResistance_Fire.CurrentValue;
            case EElemental.Ice:
                return this._counterResistance_Ice.CurrentValue;
            case EElemental.Lightning:
                return this._counterResistance_Lightning.CurrentValue;
            case EElemental.Poison:
                return this._counterResistance_Poison.CurrentValue;
            case EElemental.Darkness:
                return this._counterResistance_Darkness.CurrentValue;
            case EElemental.Arcane:
                return this._counterResistance_Arcane.CurrentValue;
            case EElemental.Light:
                return this._counterResistance_Light.CurrentValue;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Sets the value.
    /// </summary>
    /// <param name="element"></param>
    /// <param name="value"></param>
    public void SetCounterResistance(EElemental element, float value) {
        switch (element) {
            case EElemental.Physical:
                this._counterResistance_Physical.SetValue(value);
                break;
            case EElemental.Fire:
                this._counterResistance_Fire.SetValue(value);
                break;
            case EElemental.Ice:
                this._counterResistance_Ice.SetValue(value);
                break;
            case EElemental.Lightning:
                this._counterResistance_Lightning.SetValue(value);
                break;
            case EElemental.Poison:
                this._counterResistance_Poison.SetValue(value);
                break;
            case EElemental.Darkness:
                this._counterResistance_Darkness.SetValue(value);
                break;
            case EElemental.Arcane:
                this._counterResistance_Arcane.SetValue(value);
                break;
            case EElemental.Light:
                this._counterResistance_Light.SetValue(value);
                break;
            default:
                break;
        }
    }
    #endregion

    #region Defence

    public float GetDefence() {
        return this._defence.CurrentValue;
    }
    public void SetDefence(float value) {
        this._defence.SetValue(value);
    }

    #endregion

    #region Resistance Power

    public float GetResistancePower() {
        return this._resistancePower.CurrentValue;
    }
    public void SetResistancePower(float value) {
        this._resistancePower.SetValue(value);
    }

    #endregion

    #region Resistance Factor

    public float GetResistanceFactor() {
        return this._resistanceFactor.CurrentValue;
    }
    public void SetResistanceFactor(float value) {
        this._resistanceFactor.SetValue(value);
    }

    #endregion

    #region Lifesteal Power
    /// <summary>
    /// Provides amount of HP gain recieved (ADDITION) based on chance execution.
    /// 
    /// Lifesteal can be modified through several bonusses.
    /// This is being decrease , so value should be something like "2.4"
    /// </summary>
    /// <returns></returns>
    public float GetLifeStealPower() {
        // Reads are floored at 0, so a negative value placed in the property by other means still
        // reads as 0.
        return Mathf.Max(this._lifeStealPower.CurrentValue,0f);
    }

    /// <summary>
    /// Guaranteed lifesteal power by attack. Applicable when defined chance got success.
    /// Lifesteal can be modified through several bonusses.
    /// This is being decrease , so value should be something like "2.4"
    /// 
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetLifeStealPower(float value) {
        // Writes are also floored, so SetLifeStealPower(-2.4) stores 0.
        float result            = Mathf.Max(value, 0f);
        this._lifeStealPower.SetValue(result);
    }

    #endregion

    #region ChancePierce

    /// <summary>
    /// Pierce chances are clamped to 0..1 both when written and when read. A stored 1.4 reads as 1,
    /// and a stored -0.1 reads as 0.
    /// </summary>
    public float GetChancePierceResistance() {
        float result = this._chance_PierceRes.CurrentValue;
        return Mathf.Clamp(result, 0, 1);
    }

    public void SetChancePierceResistance(float value) {
        value = Mathf.Clamp(value, 0, 1);
        this._chance_PierceRes.SetValue(value);
    }

    public float GetChancePierceShield() {
        float result = this._chance_PierceShield.CurrentValue;
        return Mathf.Clamp(result, 0, 1);
    }

    public void SetChancePierceShield(float value) {
        value = Mathf.Clamp(value, 0, 1);
        this._chance_PierceShield.SetValue(value);
    }

    #endregion

    #region ChanceAccuracy
    /// <summary>
    /// Provides percentage chance for this entity to not miss - i.e. hitting the target.
    /// </summary>
    /// <returns></returns>
    public float GetChanceAccuracy() {
        // Accuracy is floored at 0 only when read, and its setter stores any value.
        // SetChanceAccuracy(-0.2) keeps -0.2 in the property, yet this getter returns 0. There is
        // no upper cap, unlike the critical and lifesteal chances.
        float result = this._chance_Accuracy.CurrentValue;
        return Mathf.Max(result, 0);
    }

    /// <summary>
    /// Provides percentage chance for this entity to not miss - i.e. hitting the target.
    /// </summary>
    /// <param name="value"></param>
    public void SetChanceAccuracy(float value) {
        this._chance_Accuracy.SetValue(value);
    }
    #endregion

    #region ChanceEvasion
    /// <summary>
    /// Provides percentage chance for this entity to evade - is to miss - i.e. Not hitting the target.
    /// </summary>
    /// <returns></returns>
    public float GetChanceEvasion() {
        // Evasion follows the same rule as accuracy: floored at 0 on read, no upper cap, and no
        // clamp in its setter.
        float result = this._chance_Evasion.CurrentValue;
        return Mathf.Max(result, 0);
    }

    /// <summary>
    /// Provides percentage chance for this entity to evade - is to miss - i.e. Not hitting the target.
    /// </summary>
    /// <param name="value"></param>
    public void SetChanceEvasion(float value) {
        this._chance_Evasion.SetValue(value);
    }
    #endregion

    #region ChanceCritical
    /// <summary>
    /// Provides Critical percentage chance for this entity.  - IS calculated.
    /// </summary>
    /// <returns></returns>
    public float GetChanceCritical() {
        // Clamped to 0..1 on read as well as on write, so a value placed in the property from
        // elsewhere still reads inside that range.
        float result = Mathf.Clamp(this._chance_Critical.CurrentValue,0,1);
        return result;
    }

    /// <summary>
    /// Provides percentage chance for this entity to perform critical - IS calculated.
    /// </summary>
    /// <param name="value">value (0,1) percent</param>
    public void SetChanceCritical(float value) {
        // SetChanceCritical(1.3) stores 1, and SetChanceCritical(-0.5) stores 0.
        value = Mathf.Clamp(value, 0, 1);
        this._chance_Critical.SetValue(value);
    }
    #endregion

    #region chanceLifesteal
    /// <summary>
    /// Specific chance for this entity to perform lifesteal.
    /// </summary>
    /// <returns></returns>
    public float GetChanceLifeSteal() {
        // Same 0..1 clamp on both read and write as the critical chance.
        float result = Mathf.Clamp(this._chance_LifeSteal.CurrentValue, 0, 1);
        return result;
    }

    /// <summary>
    /// Specific chance for this entity to perform lifesteal.
    /// </summary>
    /// <param name="value">value (0,1) percent</param>
    public void SetChanceLifeSteal(float value) {
        value = Mathf.Clamp(value, 0, 1);
        this._chance_LifeSteal.SetValue(value);
    }
    #endregion

    #region Attack Speed
    /// <summary>
    /// Attack speed of the entity.
    /// This attribute will control how fast entity is attacking.
    /// NOTE : value should be range between the AttackSpeedMax and AttackSpeedMin 
    /// </summary>   
    /// <returns></returns>
    public float GetAttackSpeed() {
        // Raising the value to the min happens before capping it at the max, so if the min is
        // above the max, the max wins. With speed 3, min 1 and max 2, the result is Min(Max(3, 1),
        // 2) = 2. With min 5 and max 2, any speed reads 2.
        return Mathf.Min(Mathf.Max(this._attackSpeed.CurrentValue, _attackSpeedMin.CurrentValue), _attackSpeedMax.CurrentValue);
    }

    /// <summary>
    /// Attack speed of the entity.
    /// This attribute will control how fast entity is attacking.
    /// NOTE : value should be range between the AttackSpeedMax and AttackSpeedMin 
    /// </summary>
    /// <param name="value"></param>
    public void SetAttackSpeed(float value) {
        // Stores the raw value. Clamping happens only in GetAttackSpeed, so the stored value can
        // sit outside the bounds and reappear once they change.
        this._attackSpeed.SetValue(value);
    }
    #endregion

    #region Attack Speed Max
    /// <summary>
    /// Attack speed maximum , this attribute will cap any increment by Bonusses.
    /// </summary>
    /// <returns></returns>
    public float GetAttackSpeedMax() {
        return this._attackSpeedMax.CurrentValue;
    }

    /// <summary>
    /// Attack speed maximum , this attribute will cap any increment by Bonusses.
    /// </summary>
    /// <param name="value"></param>
    public void SetAttackSpeedMax(float value) {
        this._attackSpeedMax.SetValue(value);
    }
    #endregion

    #region Attack Speed Min
    /// <summary>
    /// Attack speed minimum , this attribute will cap any decrement by Bonusses.
    /// </summary>
    /// <returns></returns>
    public float GetAttackSpeedMin() {
        return this._attackSpeedMin.CurrentValue;
    }

    /// <summary>
    /// Attack speed minimum , this attribute will cap any decrement by Bonusses.
    /// </summary>
    /// <param name="value"></param>
    public void SetAttackSpeedMin(float value) {
        this._attackSpeedMin.SetValue(value);
    }
    #endregion

    #region Movement Speed
    /// <summary>
    /// Movement speed of the entity.
    /// This attribute will control how fast entity is walking, or related to other attribute.
    /// NOTE : value should be range between the MovementSpeedMax and MovementSpeedMin
    /// </summary>   
    /// <returns></returns>
    public float GetMovementSpeed() {
        // Same clamp as attack speed: raise to the min, then cap at the max. Speed 0.5 with min 1
        // and max 4 reads 1. With both bounds at their default 0, every value reads 0.
        return Mathf.Min(Mathf.Max(this._movementSpeed.CurrentValue, _movementSpeedMin.CurrentValue), _movementSpeedMax.CurrentValue);
    }

    /// <summary>
    /// Movement speed of the entity.
    /// This attribute will control how fast entity is walking, or related to other attribute.
    /// NOTE : value should be range between the MovementSpeedMax and MovementSpeedMin 
    /// </summary>
    /// <param name="value"></param>
    public void SetMovementSpeed(float value) {
        this._movementSpeed.SetValue(value);
    }
    #endregion

    #region Movement Speed Max
    /// <summary>
    /// Movement speed maximum , this attribute will cap any increment by Bonusses.
    /// </summary>
    /// <returns></returns>
    public float GetMovementSpeedMax() {
        return this._movementSpeedMax.CurrentValue;
    }

    /// <summary>
    /// Movement speed maximum , this attribute will cap any increment by Bonusses.
    /// </summary>
    /// <param name="value"></param>
    public void SetMovementSpeedMax(float value) {
        this._movementSpeedMax.SetValue(value);
    }
    #endregion

    #region Movement Speed Min
    /// <summary>
    /// Movement speed minimum , this attribute will cap any decrement by Bonusses.
    /// </summary>
    /// <returns></returns>
    public float GetMovementSpeedMin() {
        return this._movementSpeedMin.CurrentValue;
    }

    /// <summary>
    /// Movement speed minimum , this attribute will cap any decrement by Bonusses.
    /// </summary>
    /// <param name="value"></param>
    public void SetMovementSpeedMin(float value) {
        this._movementSpeedMin.SetValue(value);
    }
    #endregion

    #region Movement Power
    /// <summary>
    /// Movement power, capped between MovementPowerMin and MovementPowerMax.
    /// </summary>
    /// <returns></returns>
    public float GetMovementPower() {
        // Raised to the min first, then capped at the max, so the max decides when the two bounds
        // cross. Power 0.3 with min 0.5 and max 2 reads 0.5.
        float result = Mathf.Max(this._movementPower.CurrentValue, _movementPowerMin.CurrentValue);
        result = Mathf.Min(result, _movementPowerMax.CurrentValue);
        return result;
    }

    /// <summary>
    /// Movement power, capped between MovementPowerMin and MovementPowerMax when read.
    /// </summary>
    /// <param name="value"></param>
    public void SetMovementPower(float value) {
        this._movementPower.SetValue(value);
    }
    #endregion

    #region Movement Power Max
    /// <summary>
    /// Movement power maximum , this attribute will cap any increment by Bonusses.
    /// </summary>
    /// <returns></returns>
    public float GetMovementPowerMax() {
        return this._movementPowerMax.CurrentValue;
    }

    /// <summary>
    /// Movement power maximum , this attribute will cap any increment by Bonusses.
    /// </summary>
    /// <param name="value"></param>
    public void SetMovementPowerMax(float value) {
        this._movementPowerMax.SetValue(value);
    }
    #endregion

    #region Movement Power Min
    /// <summary>
    /// Movement power minimum , this attribute will cap any decrement by Bonusses.
    /// </summary>
    /// <returns></returns>
    public float GetMovementPowerMin() {
        return this._movementPowerMin.CurrentValue;
    }

    /// <summary>
    /// Movement power minimum , this attribute will cap any decrement by Bonusses.
    /// </summary>
    /// <param name="value"></param>
    public void SetMovementPowerMin(float value) {
        this._movementPowerMin.SetValue(value);
    }
    #endregion

    #region AttackStats
    #region Damage
    /// <summary>
    /// The value is based on unit damage value.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public ushort GetDamage(EElemental type) {
        // Starts at 0, so an element without a case yields 0. The float is then rounded to a whole
        // number and floored at 0 before being narrowed to ushort. For example, 12.6 becomes 13,
        // -3.2 rounds to -3 and is then raised to 0, and 2.5 rounds to 2 because RoundToInt
        // returns the even neighbour on a .5 tie.
        float result = 0;

        switch (type) {
            case EElemental.Physical:
                result = _damage_Physical.CurrentValue;
                break;
            case EElemental.Fire:
                result = _damage_Fire.CurrentValue;
                break;
            case EElemental.Ice:
                result = _damage_Ice.CurrentValue;
                break;
            case EElemental.Lightning:
                result = _damage_Lightning.CurrentValue;
                break;
            case EElemental.Poison:
                result = _damage_Poison.CurrentValue;
                break;
            case EElemental.Darkness:
                result = _damage_Darkness.CurrentValue;
                break;
            case EElemental.Arcane:
                result = _damage_Arcane.CurrentValue;
                break;
            case EElemental.Light:
                result = _damage_Light.CurrentValue;
                break;
            default:
                break;
        }

        result = Mathf.RoundToInt(result);
        // The floor comes after rounding, so a negative input never reaches the ushort cast.
        result = Mathf.Max(result, 0f);

        return (ushort)result;
    }

    /// <summary>
    /// The value is based on unit damage value.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    public void SetDamage(EElemental type, ushort value) {
        // The ushort argument widens to float when stored, so only whole, non-negative damage can
        // be written here. Fractional damage can only come from writing the property directly or
        // through a level modifier.
        switch (type) {
            case EElemental.Physical:
                this._damage_Physical.SetValue(value);
                break;
            case EElemental.Fire:
                this._damage_Fire.SetValue(value);
                break;
            case EElemental.Ice:
                this._damage_Ice.SetValue(value);
                break;
            case EElemental.Lightning:
                this._damage_Lightning.SetValue(value);
                break;
            case EElemental.Poison:
                this._damage_Poison.SetValue(value);
                break;
            case EElemental.Darkness:
                this._damage_Darkness.SetValue(value);
                break;
            case EElemental.Arcane:
                this._damage_Arcane.SetValue(value);
                break;
            case EElemental.Light:
                this._damage_Light.SetValue(value);
                break;
            default:
                break;
        }
    }
    #endregion

    #region DamagePower
    /// <summary>
    /// The value is PowerBonus value to the DAMAGE it self.
    /// in otherwords,: Power Value is , Power % of Damage.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public float GetDamagePower(EElemental type) {
        // Starts at 0 for an element without a case and is floored at 0 on return. Both a missing
        // element and a negative stored power read as 0.
        float result = 0;

        switch (type) {
            case EElemental.Physical:
                result = _damagePower_Physical.CurrentValue;
                break;
            case EElemental.Fire:
                result = _damagePower_Fire.CurrentValue;
                break;
            case EElemental.Ice:
                result = _damagePower_Ice.CurrentValue;
                break;
            case EElemental.Lightning:
                result = _damagePower_Lightning.CurrentValue;
                break;
            case EElemental.Poison:
                result = _damagePower_Poison.CurrentValue;
                break;
            case EElemental.Darkness:
                result = _damagePower_Darkness.CurrentValue;
                break;
            case EElemental.Arcane:
                result = _damagePower_Arcane.CurrentValue;
                break;
            case EElemental.Light:
                result = _damagePower_Light.CurrentValue;
                break;
            default:
                break;
        }

        return Mathf.Max(result, 0f);
    }

    /// <summary>
    /// The value is PowerBonus value to the DAMAGE it self.
    /// in otherwords,: Power Value is , Power % of Damage.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    public void SetDamagePower(EElemental type, float value) {
        // The floor is applied once, before the switch, so every element's power is stored at or
        // above 0. An element without a case stores nothing.
        float v = Mathf.Max(value, 0f);
        switch (type) {
            case EElemental.Physical:
                this._damagePower_Physical.SetValue(v);
                break;
            case EElemental.Fire:
                this._damagePower_Fire.SetValue(v);
                break;
            case EElemental.Ice:
                this._damagePower_Ice.SetValue(v);
                break;
            case EElemental.Lightning:
                this._damagePower_Lightning.SetValue(v);
                break;
            case EElemental.Poison:
                this._damagePower_Poison.SetValue(v);
                break;
            case EElemental.Darkness:
                this._damagePower_Darkness.SetValue(v);
                break;
            case EElemental.Arcane:
                this._damagePower_Arcane.SetValue(v);
                break;
            case EElemental.Light:
                this._damagePower_Light.SetValue(v);
                break;
            default:
                break;
        }
    }
    #endregion

    #region AttackRange
    /// <summary>
    /// The attack range. if Entity not with Tag : Ranager it it will not be counted..
    /// </summary>
    /// <returns></returns>
    public float GetAttackRange() {
        return this._attackRange.CurrentValue;
    }

    /// <summary>
    /// The attack range. if Entity not with Tag : Ranager it it will not be counted..
    /// </summary>
    /// <param name="value"></param>
    public void SetAttackRange(float value) {
        this._attackRange.SetValue(value);
    }
    #endregion

    #region BaseAttackTime
    /// <summary>
    /// Base Attack Time of Attack.
    /// </summary>
    /// <returns></returns>
    public float GetBaseAttackTime() {
        return this._baseAttackTime.CurrentValue;
    }

    /// <summary>
    /// Attack Time of Attack.
    /// </summary>
    /// <param name="value"></param>
    public void SetBaseAttackTime(float value) {
        this._baseAttackTime.SetValue(value);
    }
    #endregion

    #region DelayAttackTime
    /// <summary>
    /// Attack Time of Attack.
    /// </summary>
    /// <returns></returns>
    public float GetDelayAttackTime() {
        return this._delayAttackTime.CurrentValue;
    }

    /// <summary>
    /// Attack Time of Attack.
    /// </summary>
    /// <param name="value"></param>
    public void SetDelayAttackTime(float value) {
        this._delayAttackTime.SetValue(value);
    }
    #endregion

    #region CriticalPower
    /// <summary>
    /// If Critical Occurs - the power is multiplied with damage..then it becomes CRITICAL.. =D .
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public float GetCriticalPower(EElemental type) {
        // Starts at 1, so an element without a case reads 1. The floor on return keeps every
        // result at least 1; a stored 0.5, or the constructor default 0, reads as 1.
        float result = 1;

        switch (type) {
            case EElemental.Physical:
                result = _criticalPower_Physical.CurrentValue;
                break;
            case EElemental.Fire:
                result = _criticalPower_Fire.CurrentValue;
                break;
            case EElemental.Ice:
                result = _criticalPower_Ice.CurrentValue;
                break;
            case EElemental.Lightning:
                result = _criticalPower_Lightning.CurrentValue;
                break;
            case EElemental.Poison:
                result = _criticalPower_Poison.CurrentValue;
                break;
            case EElemental.Darkness:
                result = _criticalPower_Darkness.CurrentValue;
                break;
            case EElemental.Arcane:
                result = _criticalPower_Arcane.CurrentValue;
                break;
            case EElemental.Light:
                result = _criticalPower_Light.CurrentValue;
                break;
            default:
                break;
        }

        return Mathf.Max(result, 1f);
    }

    /// <summary>
    /// If Critical Occurs - the power is multiplied with damage..then it becomes CRITICAL.. =D .
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    public void SetCriticalPower(EElemental type, float value) {
        // SetCriticalPower(0.8) stores 1. Values above 1 are stored as given.
        float v = Mathf.Max(value, 1f);
        switch (type) {
            case EElemental.Physical:
                this._criticalPower_Physical.SetValue(v);
                break;
            case EElemental.Fire:
                this._criticalPower_Fire.SetValue(v);
                break;
            case EElemental.Ice:
                this._criticalPower_Ice.SetValue(v);
                break;
            case EElemental.Lightning:
                this._criticalPower_Lightning.SetValue(v);
                break;
            case EElemental.Poison:
                this._criticalPower_Poison.SetValue(v);
                break;
            case EElemental.Darkness:
                this._criticalPower_Darkness.SetValue(v);
                break;
            case EElemental.Arcane:
                this._criticalPower_Arcane.SetValue(v);
                break;
            case EElemental.Light:
                this._criticalPower_Light.SetValue(v);
                break;
            default:
                break;
        }
    }
    #endregion

    #region HealingPower
    /// <summary>
    /// Healing Power.
    /// </summary>
    /// <returns></returns>
    public float GetHealingPower() {
        // Floored at 0 on read, and the setter also floors at 0.
        float result = this._healingPower.CurrentValue;
        return Mathf.Max(result, 0f);
    }

    /// <summary>
    /// Healing Power.
    /// </summary>
    /// <param name="value"></param>
    public void SetHealingPower(float value) {
        float v = Mathf.Max(value, 0f);
        this._healingPower.SetValue(v);
    }
    #endregion

    #region SkillRange
    /// <summary>
    /// Aoe Range. You can Disable AOE by using false IsNormalHitAOE
    /// </summary>
    /// <returns></returns>
    public ushort GetAoeRange() {
        // Returns the stored ushort as is. Nothing here links it to GetIsNormalHitAOE; any check
        // that combines the two happens outside this class.
        return this._aoeRange.CurrentValue;
    }

    /// <summary>
    /// Aoe Range. You can Disable AOE by using false IsNormalHitAOE
    /// </summary>
    /// <param name="val"></param>
    public void SetAoeRange(ushort val) {
        this._aoeRange.SetValue(val);
    }
    #endregion

    #region NormalHitAOE
    /// <summary>
    /// Is this Entity can perform AOE while doing attack? IE: Cleric.
    /// </summary>
    /// <returns></returns>
    public bool GetIsNormalHitAOE() {
        // The explicit cast relies on a conversion operator to bool defined on the property type,
        // rather than reading CurrentValue as the other getters do.
        return (bool)this._isNormalHitAOE;
    }

    /// <summary>
    /// Is this Entity can perform AOE while doing attack? IE: Cleric.
    /// </summary>
    /// <param name="val"></param>
    public void SetIsNormalHitAOE(bool val) {
        this._isNormalHitAOE.SetValue(val);
    }
    #endregion

    #region SkillPower
    /// <summary>
    /// Skill power 0 - 100 % .
    /// </summary>
    /// <returns></returns>
    public float GetSkillPower(EElemental type) {
        switch (type) {
            case EElemental.Physical:
            case EElemental.Fire:
            case EElemental.Ice:
            case EElemental.Lightning:
            case EElemental.Poison:
            case EElemental.Darkness:
            case EElemental.Arcane:
            case EElemental.Light:
                return this._skillPower_Physical.CurrentValue;
            default:
                // Any value outside the eight listed elements, such as Unknown, returns 1 instead
                // of reading a property.
                return 1;
        }
    }

    /// <summary>
    /// Skill power 0 - 100 % .
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    public void SetSkillPower(EElemental type, float value) {
        // A value outside the eight listed elements changes nothing.
        switch (type) {
            case EElemental.Physical:
            case EElemental.Fire:
            case EElemental.Ice:
            case EElemental.Lightning:
            case EElemental.Poison:
            case EElemental.Darkness:
            case EElemental.Arcane:
            case EElemental.Light:
                this._skillPower_Physical.SetValue(value);
                break;
            default:
                break;
        }
    }
    #endregion

    #region AttackStats Shield
    /// <summary>
    /// The float is cast straight to ushort, so fractions are dropped rather than rounded: 7.9
    /// reads as 7. An element without a case reads 0.
    /// </summary>
    public ushort GetShield(EElemental type) {
        switch (type) {
            case EElemental.Physical:
                return (ushort)this._shield_Physic.CurrentValue;
            case EElemental.Fire:
                return (ushort)this._shield_Fire.CurrentValue;
            case EElemental.Ice:
                return (ushort)this._shield_Ice.CurrentValue;
            case EElemental.Lightning:
                return (ushort)this._shield_Lightning.CurrentValue;
            case EElemental.Poison:
                return (ushort)this._shield_Poison.CurrentValue;
            case EElemental.Darkness:
                return (ushort)this._shield_Darkness.CurrentValue;
            case EElemental.Arcane:
                return (ushort)this._shield_Arcane.CurrentValue;
            case EElemental.Light:
                return (ushort)this._shield_Light.CurrentValue;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Only whole, non-negative shields can be written through here. The ushort widens to float
    /// when stored.
    /// </summary>
    public void SetShield(EElemental type, ushort value) {
        switch (type) {
            case EElemental.Physical:
                this._shield_Physic.SetValue(value);
                break;
            case EElemental.Fire:
                this._shield_Fire.SetValue(value);
                break;
            case EElemental.Ice:
                this._shield_Ice.SetValue(value);
                break;
            case EElemental.Lightning:
                this._shield_Lightning.SetValue(value);
                break;
            case EElemental.Poison:
                this._shield_Poison.SetValue(value);
                break;
            case EElemental.Darkness:
                this._shield_Darkness.SetValue(value);
                break;
            case EElemental.Arcane:
                this._shield_Arcane.SetValue(value);
                break;
            case EElemental.Light:
                this._shield_Light.SetValue(value);
                break;
            default:
                break;
        }
    }
    #endregion
    #endregion

    #region LEVELING DATA


    /// <summary>
    /// quality is 1-based: quality 1 reads entry 0. An index of 0 or below, or one past the list
    /// end, returns null rather than throwing, so callers must check for null.
    /// </summary>
    public Dictionary<string, object> GetQualityBonus(int quality = 1) {
        int index = quality - 1;
        if (index >= 0 && index < m_ListQualityBonusData.Count) {
            return m_ListQualityBonusData[index];
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Tables are appended in call order, so the first call defines quality 1, the second quality
    /// 2, and so on. Duplicates are not detected.
    /// </summary>
    public void AddQualityBonusData(Dictionary<string, object> data) {
        if (m_ListQualityBonusData == null) {
            m_ListQualityBonusData = new List<Dictionary<string, object>>();
        }
        m_ListQualityBonusData.Add(data);
    }

    /// <summary>
    /// star is 1-based, like quality: star 3 reads entry 2. ApplyLevelup calls this with its star
    /// argument and treats null as "nothing to apply".
    /// </summary>
    public Dictionary<string, object> GetLevelBonusData(int star = 1) {
        int index = star - 1;
        if (index >= 0 && index < m_ListLevelBonusData.Count) {
            return m_ListLevelBonusData[index];
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Append order sets the star number: the n-th table added becomes star n.
    /// </summary>
    public void AddLevelBonusData(Dictionary<string, object> data) {
        if (m_ListLevelBonusData == null) {
            m_ListLevelBonusData = new List<Dictionary<string, object>>();
        }
        m_ListLevelBonusData.Add(data);
    }

    #endregion

    #region CharacterRole

    public string GetCharacterRole() {
        return this._characterRole;
    }

    public void SetCharacterRole(string value) {
        this._characterRole = value;
    }
    #endregion

    #endregion
    #region CLONE
    /// <summary>
    /// Builds a fresh instance and copies values through getter/setter pairs, so each copied value
    /// passes through both methods' clamps and floors. The clone stores what the getters report,
    /// not necessarily the raw stored numbers. It does not copy charLevel or charStar, which stay
    /// at -1 in the copy.
    /// </summary>
    public CCharacterData Clone()
    {
        var data = new CCharacterData();

        data.SetID(this.GetID());
        data.SetAvatarID(this.GetAvatarID());
        data.SetName(this.GetName());
        data.SetModel(this.GetModel());
        data.SetElemental(this.GetElemental());
        data.SetCharacterType(this.GetCharacterType());
        data.SetCharacterAttackType(this.GetCharacterAttackType());
        data.SetFSM(this.GetFSM());
        data.SetBehaviourTree(this.GetBehaviourTree());
        // The skill list is passed by reference, so the clone and the source share one list.
        data.SetSkillID(this.GetSkillID());

        data.SetBodyRadius(this.GetBodyRadius());
        data.SetSight(this.GetSight());

        data.SetHP(this.GetHP());
        data.SetHPRegen(this.GetHPRegen());
        data.SetHPRegenOnNewPiece(this.GetHPRegenOnNewPiece());

        data.SetFury(this.GetFury());
        data.SetFuryRegen(this.GetFuryRegen());
        data.SetFuryRegenOnNewPiece(this.GetFuryRegenOnNewPiece());
        data.SetFuryChargeForEveryAttack(this.GetFuryChargeForEveryAttack());
        data.SetFuryChargeForEveryPercentHPLost(this.GetFuryChargeForEveryPercentHPLost());
        data.SetFuryChargeForEveryLastHit(this.GetFuryChargeForEveryLastHit());

        data.SetAttackRange(this.GetAttackRange());
        data.SetBaseAttackTime(this.GetBaseAttackTime());
        data.SetDelayAttackTime(this.GetDelayAttackTime());
        // GetHealingPower and SetHealingPower both floor at 0, so a negative healing power becomes
        // 0 in the clone.
        data.SetHealingPower(this.GetHealingPower());
        data.SetAoeRange(this.GetAoeRange());
        data.SetIsNormalHitAOE(this.GetIsNormalHitAOE());

        // GetAttackSpeed returns the clamped speed, and the clone stores that clamped number. For
        // example, a source with speed 3, min 1 and max 2 gives the clone a stored speed of 2.
        data.SetAttackSpeed(this.GetAttackSpeed());
        data.SetAttackSpeedMax(this.GetAttackSpeedMax());
        // Speed is copied before its bounds, which does not matter: SetAttackSpeed does not clamp,
        // and the bounds apply only when the speed is read.
        data.SetAttackSpeedMin(this.GetAttackSpeedMin());

        data.SetMovementSpeed(this.GetMovementSpeed());
        data.SetMovementSpeedMax(this.GetMovementSpeedMax());
        data.SetMovementSpeedMin(this.GetMovementSpeedMin());
        // The movement speed and power copies also carry clamped reads, so the clone keeps the
        // bounded value, not the raw one.
        data.SetMovementPower(this.GetMovementPower());
        data.SetMovementPowerMax(this.GetMovementPowerMax());
        data.SetMovementPowerMin(this.GetMovementPowerMin());

        // AttackStats

        data.SetLifeStealPower(this.GetLifeStealPower());
        data.SetChanceAccuracy(this.GetChanceAccuracy());
        data.SetChanceEvasion(this.GetChanceEvasion());
        data.SetChanceCritical(this.GetChanceCritical());
        data.SetChanceLifeSteal(this.GetChanceLifeSteal());

        data.SetChancePierceResistance(this.GetChancePierceResistance());
        data.SetChancePierceShield(this.GetChancePierceShield());

        data.SetSkillPower(EElemental.Physical, this.GetSkillPower(EElemental.Physical));
        data.SetSkillPower(EElemental.Fire, this.GetSkillPower(EElemental.Fire));
        data.SetSkillPower(EElemental.Ice, this.GetSkillPower(EElemental.Ice));
        data.SetSkillPower(EElemental.Lightning, this.GetSkillPower(EElemental.Lightning));
        data.SetSkillPower(EElemental.Poison, this.GetSkillPower(EElemental.Poison));
        data.SetSkillPower(EElemental.Darkness, this.GetSkillPower(EElemental.Darkness));
        data.SetSkillPower(EElemental.Arcane, this.GetSkillPower(EElemental.Arcane));
        data.SetSkillPower(EElemental.Light, this.GetSkillPower(EElemental.Light));

        // GetDamage rounds and floors, so the clone's damage values are whole numbers. A source
        // damage of 12.6 becomes 13 in the copy.
        data.SetDamage(EElemental.Physical, this.GetDamage(EElemental.Physical));
        data.SetDamage(EElemental.Fire, this.GetDamage(EElemental.Fire));
        data.SetDamage(EElemental.Ice, this.GetDamage(EElemental.Ice));
        data.SetDamage(EElemental.Lightning, this.GetDamage(EElemental.Lightning));
        data.SetDamage(EElemental.Poison, this.GetDamage(EElemental.Poison));
        data.SetDamage(EElemental.Darkness, this.GetDamage(EElemental.Darkness));
        data.SetDamage(EElemental.Arcane, this.GetDamage(EElemental.Arcane));
        data.SetDamage(EElemental.Light, this.GetDamage(EElemental.Light));

        data.SetDamagePower(EElemental.Physical, this.GetDamagePower(EElemental.Physical));
        data.SetDamagePower(EElemental.Fire, this.GetDamagePower(EElemental.Fire));
        data.SetDamagePower(EElemental.Ice, this.GetDamagePower(EElemental.Ice));
        data.SetDamagePower(EElemental.Lightning, this.GetDamagePower(EElemental.Lightning));
        data.SetDamagePower(EElemental.Poison, this.GetDamagePower(EElemental.Poison));
        data.SetDamagePower(EElemental.Darkness, this.GetDamagePower(EElemental.Darkness));
        data.SetDamagePower(EElemental.Arcane, this.GetDamagePower(EElemental.Arcane));
        data.SetDamagePower(EElemental.Light, this.GetDamagePower(EElemental.Light));

        // Critical powers copy as at least 1, so a source still at the constructor default 0
        // becomes 1 in the clone.
        data.SetCriticalPower(EElemental.Physical, this.GetCriticalPower(EElemental.Physical));
        data.SetCriticalPower(EElemental.Fire, this.GetCriticalPower(EElemental.Fire));
        data.SetCriticalPower(EElemental.Ice, this.GetCriticalPower(EElemental.Ice));
        data.SetCriticalPower(EElemental.Lightning, this.GetCriticalPower(EElemental.Lightning));
        data.SetCriticalPower(EElemental.Poison, this.GetCriticalPower(EElemental.Poison));
        data.SetCriticalPower(EElemental.Darkness, this.GetCriticalPower(EElemental.Darkness));
        data.SetCriticalPower(EElemental.Arcane, this.GetCriticalPower(EElemental.Arcane));
        data.SetCriticalPower(EElemental.Light, this.GetCriticalPower(EElemental.Light));

        data.SetResistance(EElemental.Physical, this.GetResistance(EElemental.Physical));
        data.SetResistance(EElemental.Fire, this.GetResistance(EElemental.Fire));
        data.SetResistance(EElemental.Ice, this.GetResistance(EElemental.Ice));
        data.SetResistance(EElemental.Lightning, this.GetResistance(EElemental.Lightning));
        data.SetResistance(EElemental.Poison, this.GetResistance(EElemental.Poison));
        data.SetResistance(EElemental.Darkness, this.GetResistance(EElemental.Darkness));
        data.SetResistance(EElemental.Arcane, this.GetResistance(EElemental.Arcane));
        data.SetResistance(EElemental.Light, this.GetResistance(EElemental.Light));

        data.SetCounterResistance(EElemental.Physical, this.GetCounterResistance(EElemental.Physical));
        data.SetCounterResistance(EElemental.Fire, this.GetCounterResistance(EElemental.Fire));
        data.SetCounterResistance(EElemental.Ice, this.GetCounterResistance(EElemental.Ice));
        data.SetCounterResistance(EElemental.Lightning, this.GetCounterResistance(EElemental.Lightning));
        data.SetCounterResistance(EElemental.Poison, this.GetCounterResistance(EElemental.Poison));
        data.SetCounterResistance(EElemental.Darkness, this.GetCounterResistance(EElemental.Darkness));
        data.SetCounterResistance(EElemental.Arcane, this.GetCounterResistance(EElemental.Arcane));
        data.SetCounterResistance(EElemental.Light, this.GetCounterResistance(EElemental.Light));

        data.SetDefence(this.GetDefence());
        data.SetResistancePower(this.GetResistancePower());
        data.SetResistanceFactor(this.GetResistanceFactor());

        // Shields pass through GetShield's truncation, so 7.9 in the source is copied as 7.
        data.SetShield(EElemental.Physical, this.GetShield(EElemental.Physical));
        data.SetShield(EElemental.Fire, this.GetShield(EElemental.Fire));
        data.SetShield(EElemental.Ice, this.GetShield(EElemental.Ice));
        data.SetShield(EElemental.Lightning, this.GetShield(EElemental.Lightning));
        data.SetShield(EElemental.Poison, this.GetShield(EElemental.Poison));
        data.SetShield(EElemental.Darkness, this.GetShield(EElemental.Darkness));
        data.SetShield(EElemental.Arcane, this.GetShield(EElemental.Arcane));
        data.SetShield(EElemental.Light, this.GetShield(EElemental.Light));

        // The role string is assigned directly, as there is no clamp to pass through.
        data._characterRole = this._characterRole;

        // The bonus table lists are assigned by reference. Tables added later to either instance
        // are visible to both, and the clone's ApplyLevelup reads the same tables.
        data.m_ListLevelBonusData = this.m_ListLevelBonusData;
        data.m_ListQualityBonusData = this.m_ListQualityBonusData;
        return data;
    }
    #endregion

    /// <summary>
    /// Returns the base class's map without adding any entries, so none of this class's own fields
    /// appear in it unless the base already includes them.
    /// </summary>
    public override Dictionary<string, object> GetObjectCurrentValue()
    {
        var valMap = base.GetObjectCurrentValue();

        return valMap;
    }

    /// <summary>
    /// Turns one star's level table into modifiers whose values are the table value times level.
    /// Returns true if at least one entry was applied. It returns false when the same level and
    /// star were already applied, or when no table exists for the star.
    /// </summary>
    public bool ApplyLevelup(int level,int star = 1){
    

        // A repeat call with the same level and star does nothing and returns false. Any other
        // pair, including a different star at the same level, applies the table again.
        if(charLevel == level && charStar == star){
            return false;
        }

        // The pair is saved before the table lookup. If the star has no table, a later call with
        // the same pair still returns false early, and the early return also holds if processing
        // below throws partway through.
        charLevel = level;
        charStar = star;
        // The table is picked by star (star 2 reads entry index 1), while level only scales the
        // values.
        var levelingData = GetLevelBonusData(star);

        if(levelingData == null){
            return false;
        }
        
        bool result = false;
        foreach(var item in levelingData){
            var key = item.Key;
            var value = item.Value;
            // Each key must be an EEntityDataFields member name. Enum.Parse is case-sensitive here
            // and throws on an unknown name, which ends the loop for all remaining entries instead
            // of skipping just that one.
            var field = (EEntityDataFields) Enum.Parse(typeof(EEntityDataFields),key);
            // A field with no case in GetAttribute comes back null and is logged and skipped. Keys
            // for the non-float properties, and for stats the switch does not list, end up here.
            var attribute = GetAttribute(field);

            if(attribute == null){
                Debug.LogError("[CCharacterData] Could not find levelup Prop " + field);
                continue;
            }

            var modifier = attribute.CreateModifier();
            if(modifier == null){
                Debug.LogError("[CCharacterData] Could not find levelup key " + key);
                continue;
            }

            // The order is fixed: RemoveAllModifier, then AddModifier, then the value is parsed
            // and set on the already-attached modifier. Applying a new level does not add to the
            // previous level's modifier.
            attribute.RemoveAllModifier();
            attribute.AddModifier(modifier);
            // The raw value is turned into text and parsed with float.Parse. Numbers or numeric
            // strings both work, but text float.Parse cannot read throws.
            var modifierValue = float.Parse(value.ToString());

            // The table value is per level. An entry "HP": "25" at level 4 gives a modifier value
            // of 100, and at level 0 it gives 0.
            modifierValue *= level;
            modifier.SetValue(modifierValue);
            result = true;
            
        }

        return result;

    }

    #region WARNING : LEAKING ZONE!
    // Please use generic system instead!
    public JObjectProperties<float> GetAttribute(EEntityDataFields field){

        // Returns the live property object, not a copy. Changes made through it bypass the
        // setters' clamps, although the clamping getters still bound what is read. Any field
        // without a case returns null.
        switch(field){
            case EEntityDataFields.BodyRadius:      return _bodyRadius;
            case EEntityDataFields.HP:              return _HP;
            case EEntityDataFields.HPRegen:         return _HPRegen;

            case EEntityDataFields.FuryMax:         return _furyMax;
            case EEntityDataFields.FuryRegen:       return _furyRegen;
            case EEntityDataFields.FuryChargeForEveryAttack:        return _furyChargeForEveryAttack;
            case EEntityDataFields.FuryChargeForEveryPercentHPLost: return _furyChargeForEveryPercentHPLost;

            case EEntityDataFields.MovementSpeed:   return _movementSpeed;
            case EEntityDataFields.MovementSpeedMax:return _movementSpeedMax;
            case EEntityDataFields.MovementSpeedMin:return _movementSpeedMin;
            case EEntityDataFields.MovementPower:   return _movementPower;
            case EEntityDataFields.MovementPowerMax:return _movementPowerMax;
            case EEntityDataFields.MovementPowerMin:return _movementPowerMin;

            case EEntityDataFields.AttackRange:     return _attackRange;
            case EEntityDataFields.AttackSpeed:     return _attackSpeed;
            case EEntityDataFields.AttackSpeedMax:  return _attackSpeedMax;
            case EEntityDataFields.AttackSpeedMin:  return _attackSpeedMin;
            case EEntityDataFields.BaseAttackTime:  return _baseAttackTime;
            case EEntityDataFields.DelayAttackTime: return _delayAttackTime;
            case EEntityDataFields.HealingPower:    return _healingPower;

            case EEntityDataFields.SkillPower_Physical:     return _skillPower_Physical;
            case EEntityDataFields.SkillPower_Fire:         return _skillPower_Fire;
            case EEntityDataFields.SkillPower_Ice:          return _skillPower_Ice;
            case EEntityDataFields.SkillPower_Lightning:    return _skillPower_Lightning;
            case EEntityDataFields.SkillPower_Poison:       return _skillPower_Poison;
            case EEntityDataFields.SkillPower_Darkness:     return _skillPower_Darkness;
            case EEntityDataFields.SkillPower_Arcane:       return _skillPower_Arcane;
            case EEntityDataFields.SkillPower_Light:        return _skillPower_Light;

            // The generic Damage key resolves to the damage property of this character's own
            // element. Changing _elemental later changes which property the key returns.
            case EEntityDataFields.Damage:
                if(_elemental == EElemental.Arcane) return _damage_Arcane;
                if(_elemental == EElemental.Darkness) return _damage_Darkness;
                if(_elemental == EElemental.Fire) return _damage_Fire;
                if(_elemental == EElemental.Ice) return _damage_Ice;
                if(_elemental == EElemental.Light) return _damage_Light;
                if(_elemental == EElemental.Lightning) return _damage_Lightning;
                if(_elemental == EElemental.Physical) return _damage_Physical;
                if(_elemental == EElemental.Poison) return _damage_Poison;
                // For Unknown or any element not checked above, the generic Damage key falls back
                // to physical damage.
                return _damage_Physical;
            case EEntityDataFields.Damage_Physical:     return _damage_Physical;
            case EEntityDataFields.Damage_Fire:         return _damage_Fire;
            case EEntityDataFields.Damage_Ice:          return _damage_Ice;
            case EEntityDataFields.Damage_Lightning:    return _damage_Lightning;
            case EEntityDataFields.Damage_Poison:       return _damage_Poison;
            case EEntityDataFields.Damage_Darkness:     return _damage_Darkness;
            case EEntityDataFields.Damage_Arcane:       return _damage_Arcane;
            case EEntityDataFields.Damage_Light:        return _damage_Light;

            case EEntityDataFields.DamagePower_Physical:    return _damagePower_Physical;
            case EEntityDataFields.DamagePower_Fire:        return _damagePower_Fire;
            case EEntityDataFields.DamagePower_Ice:         return _damagePower_Ice;
            case EEntityDataFields.DamagePower_Lightning:   return _damagePower_Lightning;
            case EEntityDataFields.DamagePower_Poison:      return _damagePower_Poison;
            case EEntityDataFields.DamagePower_Darkness:    return _damagePower_Darkness;
            case EEntityDataFields.DamagePower_Arcane:      return _damagePower_Arcane;
            case EEntityDataFields.DamagePower_Light:       return _damagePower_Light;

            case EEntityDataFields.DamageCriticalPower_Physical:    return _criticalPower_Physical;
            case EEntityDataFields.DamageCriticalPower_Fire:        return _criticalPower_Fire;
            case EEntityDataFields.DamageCriticalPower_Ice:         return _criticalPower_Ice;
            case EEntityDataFields.DamageCriticalPower_Lightning:   return _criticalPower_Lightning;
            case EEntityDataFields.DamageCriticalPower_Poison:      return _criticalPower_Poison;
            case EEntityDataFields.DamageCriticalPower_Darkness:    return _criticalPower_Darkness;
            case EEntityDataFields.DamageCriticalPower_Arcane:      return _criticalPower_Arcane;
            case EEntityDataFields.DamageCriticalPower_Light:       return _criticalPower_Light;

            case EEntityDataFields.Resistance_Physical:     return _resistance_Physical;
            case EEntityDataFields.Resistance_Fire:         return _resistance_Fire;
            case EEntityDataFields.Resistance_Ice:          return _resistance_Ice;
            case EEntityDataFields.Resistance_Lightning:    return _resistance_Lightning;
            case EEntityDataFields.Resistance_Poison:       return _resistance_Poison;
            case EEntityDataFields.Resistance_Darkness:     return _resistance_Darkness;
            case EEntityDataFields.Resistance_Arcane:       return _resistance_Arcane;
            case EEntityDataFields.Resistance_Light:        return _resistance_Light;

            case EEntityDataFields.CounterResistance_Physical:      return _counterResistance_Physical;
            case EEntityDataFields.CounterResistance_Fire:          return _counterResistance_Fire;
            case EEntityDataFields.CounterResistance_Ice:           return _counterResistance_Ice;
            case EEntityDataFields.CounterResistance_Lightning:     return _counterResistance_Lightning;
            case EEntityDataFields.CounterResistance_Poison:        return _counterResistance_Poison;
            case EEntityDataFields.CounterResistance_Darkness:      return _counterResistance_Darkness;
            case EEntityDataFields.CounterResistance_Arcane:        return _counterResistance_Arcane;
            case EEntityDataFields.CounterResistance_Light:         return _counterResistance_Light;

            case EEntityDataFields.Defence:                 return _defence;
            case EEntityDataFields.ResistancePower:         return _resistancePower;
            case EEntityDataFields.ResistanceFactor:        return _resistanceFactor;
            // The lifesteal property is returned directly, so a level modifier can push it
            // negative in storage, though GetLifeStealPower still reads at least 0.
            case EEntityDataFields.LifeStealPower:          return _lifeStealPower;

            case EEntityDataFields.Chance_Accuracy:         return _chance_Accuracy;
            case EEntityDataFields.Chance_Evasion:          return _chance_Evasion;
            case EEntityDataFields.Chance_Critical:         return _chance_Critical;
            case EEntityDataFields.Chance_LifeSteal:        return _chance_LifeSteal;
            case EEntityDataFields.Chance_PierceRes:        return _chance_PierceRes;
            case EEntityDataFields.Chance_PierceShield:     return _chance_PierceShield;

            // Shield properties are returned as floats, so a level modifier can give them
            // fractional values, which GetShield then truncates.
            case EEntityDataFields.Shield_Physical:    return _shield_Physic;
            case EEntityDataFields.Shield_Fire:        return _shield_Fire;
            case EEntityDataFields.Shield_Ice:         return _shield_Ice;
            case EEntityDataFields.Shield_Lightning:   return _shield_Lightning;
            case EEntityDataFields.Shield_Poison:      return _shield_Poison;
            case EEntityDataFields.Shield_Darkness:    return _shield_Darkness;
            case EEntityDataFields.Shield_Arcane:      return _shield_Arcane;
            case EEntityDataFields.Shield_Light:       return _shield_Light;
            default:
                // Null here is what makes ApplyLevelup log "Could not find levelup Prop" and
                // continue with the next key.
                return null;
            }

    }
    #endregion
}
