/*
 * Shared game enums cover character and entity kinds, per-element stat keys, match state machines,
 * hit and skill kinds, team and scan filters, and server check responses. Many use implicit
 * sequential values, so inserting a member renumbers every member after it. Several members are
 * aliases that share another member's number. When values are shared, which name Enum.ToString
 * returns is not defined. Some enums, such as EHitStatus and EScanMode, use power-of-two bits that
 * combine. Others whose names look combined, such as ETypeCharacterSelect, are plain sequences.
 * The default value of an enum is its zero member, and for some enums that is not the member named
 * None.
 */
using System;
using UnityEngine;

namespace MOBA
{
    /// <summary>
    /// Normal is an alias of None, so both are 0; Combo is 1 and Skill is 2.
    /// </summary>
    public enum EAutoCastType
    {
        None,
        Combo,
        Skill,
        Normal = None,
    }

    /// <summary>
    /// The values skip 3 (BruceLee is 2, IronMan is 4), so they cannot serve as a dense index.
    /// </summary>
    public enum EBuffEvent
    {
        ThorSkill                   = 0,
        NinjaTurtle                = 1,
        BruceLee                     = 2,
        IronMan                      = 4,
        TonyTonyChopper           = 5,
    }

    public enum ECharacterAttackType : byte
    {
        Melee,
        Range,
        RangeLineRenderer,
    }

    public enum ECharacterStaticalField : byte
    {
        NumberOfNormalAttack,
        NumberOfNormalAttacked,
        /// <summary>
        /// Count is 2, the number of fields before it, so it can size a per-field array; adding a
        /// field before it raises it.
        /// </summary>
        Count,
    }

    /// <summary>
    /// Dragon through Object continue the sequence as 4 to 8. Tower is 3 here but 2 in
    /// ETypeCharacterSelect, so a cast between the two enums picks a different member.
    /// </summary>
    public enum ECharacterType : byte
    {
        Hero,
        Creep,
        Barrack,
        Tower,
        Dragon, Turret, NpcBuilding, NpcCreep, Object,
    }

    public enum EElemental
    {
        Physical,
        Fire,       // enum 추가 시 EEntityDataField의 Damage_XX 도 함께 추가 해주어야 합니다.
        Ice,
        Lightning,
        Poison,
        Darkness,
        Arcane,
        Light,
        /// <summary>
        /// Count is 8, the number of real elements from Physical to Light. Unknown follows it as 9,
        /// so a loop bounded by Count never reaches Unknown.
        /// </summary>
        Count,
        Unknown,
    }

    /// <summary>
    /// Stat keys with explicit numbers, all at most 142 so they fit the byte base type; the
    /// numbering does not follow declaration order and some numbers, such as 8, are unused.
    /// </summary>
    public enum EEntityDataFields : byte
    {
        None                                = 0,
        ID                                  = 1,
        Name                                = 2,
        Elemental                           = 3,
        CharacterType                       = 4,
        SkillID                             = 5,
        BodyRadius                          = 6,
        LockRange                           = 7,
        HP                                  = 9, 
        HPPower                             = 111,
        HPRegen                             = 10,
        FuryMax                             = 11,
        FuryRegen                           = 12,
        FuryChargeForEveryAttack            = 13,
        FuryChargeForEveryPercentHPLost     = 14,
        AttackSpeed                         = 110,
        AttackSpeedMax                         = 140,
        AttackSpeedMin                         = 141,
        AttackRange                         = 25,
        BaseAttackTime                      = 26,
        HealingPower                        = 31,
        DelayAttackTime                     = 32,
        CharacterRole                       = 95,
        LifeStealPower                      = 109,
        Chance_Evasion                      = 20, // 도지율
        Chance_Accuracy                     = 33, // 명중율
        Chance_Critical                     = 29, // 치명타
        Chance_LifeSteal                    = 139, // 생흡
        Chance_PierceRes                    = 18,  // 방무관
        Chance_PierceShield                 = 93,   // 보호막 관통
        MovementSpeed                       = 21,     // 이동속도
        MovementSpeedMax                       = 104,     // 이동속도
        MovementSpeedMin                       = 105,     // 이동속도
        MovementPower                       = 106,     // 이동속도
        MovementPowerMax                       = 107,     // 이동속도
        MovementPowerMin                       = 108,     // 이동속도
        Damage                              = 138, // 요건 물리+마법
        /// <summary>
        /// The per-element groups below follow EElemental's order by name but not always by number.
        /// Here 64 plus the EElemental index gives Damage_Fire (65) through Damage_Light (71), but
        /// Physical is 23 rather than 64.
        /// </summary>
        Damage_Physical                     = 23, // 물리 데미지
        Damage_Fire                         = 65,
        Damage_Ice                          = 66,
        Damage_Lightning                    = 67,
        Damage_Poison                       = 68,
        Damage_Darkness                     = 69,
        Damage_Arcane                       = 70,
        Damage_Light                        = 71, // 빛, (신성한, 성=신성력)
        /// <summary>
        /// DamagePower uses Physical 34 and Fire 35, then Ice through Light as 59 to 64, so no
        /// single base works for all elements.
        /// </summary>
        DamagePower_Physical                = 34, // 물리 데미지 파워
        DamagePower_Fire                    = 35, 
        DamagePower_Ice                     = 59, // 냉기
        DamagePower_Lightning               = 60,
        DamagePower_Poison                  = 61,
        DamagePower_Darkness                = 62,
        DamagePower_Arcane                  = 63,
        DamagePower_Light                   = 64,
        /// <summary>
        /// DamageCriticalPower uses Physical 27 and Fire 28, then Ice through Light as 72 to 77.
        /// </summary>
        DamageCriticalPower_Physical        = 27, // 물리 크리티컬 데미지
        DamageCriticalPower_Fire            = 28,
        DamageCriticalPower_Ice             = 72,
        DamageCriticalPower_Lightning       = 73,
        DamageCriticalPower_Poison          = 74,
        DamageCriticalPower_Darkness        = 75,
        DamageCriticalPower_Arcane          = 76,
        DamageCriticalPower_Light           = 77,
        /// <summary>
        /// BaseResistance is contiguous: 130 plus the EElemental index, e.g. Fire (1) gives 131 and
        /// Light (7) gives 137.
        /// </summary>
        BaseResistance_Physical             = 130,
        BaseResistance_Fire                 = 131,
        BaseResistance_Ice                  = 132,
        BaseResistance_Lightning            = 133,
        BaseResistance_Poison               = 134,
        BaseResistance_Darkness             = 135,
        BaseResistance_Arcane               = 136,
        BaseResistance_Light                 = 137,
        /// <summary>
        /// Resistance breaks element order: Physical is 16, Fire is 45, and Ice through Light are
        /// 39 to 44.
        /// </summary>
        Resistance_Physical                 = 16, // 방어력 (원소별로)
        Resistance_Fire                     = 45,
        Resistance_Ice                      = 39,
        Resistance_Lightning                = 40,
        Resistance_Poison                   = 41,
        Resistance_Darkness                  = 42,
        Resistance_Arcane                   = 43,
        Resistance_Light                    = 44,
        /// <summary>
        /// CounterResistance is also contiguous: 114 plus the EElemental index, from 114 for
        /// Physical to 121 for Light.
        /// </summary>
        CounterResistance_Physical          = 114, // 대상의 방어력 무시하는 크리티컬 데미지
        CounterResistance_Fire              = 115, 
        CounterResistance_Ice               = 116,
        CounterResistance_Lightning         = 117,
        CounterResistance_Poison            = 118,
        CounterResistance_Darkness          = 119,
        CounterResistance_Arcane            = 120,
        CounterResistance_Light             = 121,
        Defence                             = 142,
        ResistancePower                     = 112,  // 물리 데미지 깍는 비율
        ResistanceFactor                    = 113,
        /// <summary>
        /// Shield uses Physical 37 and Fire 38, then Ice through Light as 53 to 58.
        /// </summary>
        Shield_Physical                     = 37, // 보호막
        Shield_Fire                         = 38,
        Shield_Ice                          = 53,
        Shield_Lightning                    = 54,
        Shield_Poison                       = 55,
        Shield_Darkness                     = 56,
        Shield_Arcane                       = 57,
        Shield_Light                        = 58,
        /// <summary>
        /// SkillPower uses Physical 36, then Fire through Light as 85 to 91.
        /// </summary>
        SkillPower_Physical                 = 36, // 스킬 파워
        SkillPower_Fire                     = 85,
        SkillPower_Ice                      = 86,
        SkillPower_Lightning                = 87,
        SkillPower_Poison                   = 88,
        SkillPower_Darkness                 = 89,
        SkillPower_Arcane                   = 90,
        SkillPower_Light                    = 91,
        /// <summary>
        /// NONE aliases None, so both are 0.
        /// </summary>
        NONE = None,
    }

    public enum EEntityType : byte
    {
        UserInput,          // Player Input 이 Entity 인 이유 : Player는 조건에 따라 스킬 사용 등 Entity의 기능을 사용하기 때문이다.
        Character,
        Rune,
        Projectile,
        Skill,
        /// <summary>
        /// NONE is declared last with value 5, so an unset field of this type reads as UserInput
        /// (0), not NONE.
        /// </summary>
        NONE,
    }

    /// <summary>
    /// Only Fire through Poison share numbers with EElemental (1 to 4). Arcane is 5 here but 6
    /// there, and 0 is Recipe, not Physical.
    /// </summary>
    public enum EFilterType
    {
        Recipe = 0,
        Fire = 1,
        Ice = 2,
        Lightning = 3,
        Poison = 4,
        Arcane = 5,
        /// <summary>
        /// Count is 6, one past the highest member, Arcane (5).
        /// </summary>
        Count = 6
    }

    public enum EGameAction : byte
    {
        SetAttackTeam,
        SetDefenseTeam,
        SetCurrentTeam,
        ShowMOBAChapterInfo,
        /// <summary>
        /// None is 4, the last value, so the default 0 is SetAttackTeam.
        /// </summary>
        None,
    }

    public enum EGameCheckField
    {
        Replay,
        Ticket,
    }

    /// <summary>
    /// The codes fall in bands: 1 to 2 for server state, 101 to 105 for malformed requests, 201 to
    /// 202 for tickets, and 210 to 213 for results.
    /// </summary>
    public enum EGameCheckResponse
    {
        ServerMaintenance = 1,
        ServerBusy = 2,
        IncorrectRequestMethod = 101,
        IncorrectTagName = 102,
        IncorrectNumberOfFields = 103,
        IncorrectFieldName = 104,
        IncorrectFieldType = 105,
        TicketNumber = 201,
        TicketDontExist = 202,
        ResultsNotYetComputed = 210,
        ResultCorrect = 211,
        ResultIncorrect = 212,
        ResultResponded = 213,
        /// <summary>
        /// These aliases reuse the codes above; for example, Request_InvalidParameterType equals
        /// IncorrectFieldName (104). Because of that, a switch over this enum cannot list both
        /// names as separate cases.
        /// </summary>
        Request_InvalidRequestMethod = IncorrectRequestMethod, Request_InvalidRequestURL = IncorrectTagName, Request_InvalidQueryStringCount = IncorrectNumberOfFields, Request_InvalidParameterType = IncorrectFieldName, Request_InvalidParameterValue = IncorrectFieldType,
        /// <summary>
        /// More aliases of the same numbers: NormalPass is 211 and FailToMatch is 212, so parsing
        /// either name yields ResultCorrect or ResultIncorrect.
        /// </summary>
        Request_ServerBusy = ServerBusy, Request_Corret_TicketNumber = TicketNumber, Request_UnknownKeyValue = TicketDontExist, Remind_NoResult = ResultsNotYetComputed, NormalPass = ResultCorrect, FailToMatch = ResultIncorrect,
    }

    public enum EGameCheckTag
    {
        GameCheck_Request,
        GameCheck_Remind,
    }

    public enum EGameMode : byte
    {
        Assault,                // This is default. So set 0.
        Arena,
        SuperArena,
        Solo,
        Multi,
        Campaign,
        TestCampaign,
        EliteCampaign,
        Crusade
    }

    /// <summary>
    /// The values rise from Common to Legendary with gaps (1, 4, 7, 10, 12), so they compare in
    /// order but cannot index a five-element array.
    /// </summary>
    public enum EGemRare : ushort
    {
        Common = 1,
        Uncommon = 4,
        Rare = 7,
        Epic = 10,
        Legendary = 12,
    }

    /// <summary>
    /// Powers of two that can be OR-combined; for example, Critical | PierceResistance is 10. The
    /// enum has no Flags attribute, so ToString prints such a combination as its number.
    /// </summary>
    public enum EHitStatus
    {
        None = 0,               // 어떠한 상태도 아닌 상태. 어떻게보면 Neutral
        Miss = 1,               // 회피
        Critical = 2,           // 크리
        Evade = 4,				// 회피기
        PierceResistance = 8,   // 보호막 관통. 명중, 치명이 아니어도 해당됨.
        Block = 16,             // 경감 및 차단
        Absorb = 32,            // 생공 흡수 (생명력 공격)
        Greater = 64,           // 유리한 효과가 발동
        Less = 128,             // 불리한 효과가 발동
    }

    public enum EHitType : byte
    {
        Normal,             //단타

        Combo,              //다타

        Skill,              //원소

        AoeNormal,          //범위 단타

        AoeCombol,          //범위 다타

        AoeSkill,           //범위 원소

        /// <summary>
        /// None is 6 rather than the last value. Only Normal through AoeSkill sit below it, and
        /// Splash through Miss follow as 7 to 14.
        /// </summary>
        None,               // 기타 판정이 필요없을때
        Splash, BuffDuration, AoeBuff, Suicide, Critical, RangeSkill, Over, Miss,
    }

    public enum EInputCommand : byte
    {
        /// <summary>
        /// None is 0 and the commands take 1 to 4, so an unset value reads as None.
        /// </summary>
        None = 0,

        SELECT_POINT,
        SELECT_TARGET,
        SELECT_OWNER,
        PLAY_SKILL,
    }

    public enum EItemType : byte
    {
        all,
        equipable_item,
        equipable_item_piece,
        tablet,
        gem,
        consumable_item,
        soulstone,
        piece_item,
        recipe_item,
    }

    public enum EJObjectCustomDataType : byte
    {
        InputCommands,
    }

    public enum ELanguage
    {
        EN,
        CN,
        VI,
    }

    public enum EMatchEvent : byte
    {
        Beginning,
        Rune,
        Sentry,
        Portal,
        Ending
    }

    /// <summary>
    /// Implicit values run from Beginning (0) to MPWaiting (27); MPWaiting follows Ending, so
    /// Ending (26) is not the highest value.
    /// </summary>
    public enum EMatchLoading : byte
    {
        Beginning,
        Config,
        Map,
        Audio,
        CharTeamA,
        AsisstTeamA,
        CharTeamB,
        AsisstTeamB,
        ItemDropEffect,
        SpecialObject,
        LoadSkillConfig,
        Skill,
        ExtraSkill,
        EnemyExtraSkill,
        PassiveSkill,
        UGUI,
        Projectile,
        Particle,
        Text,
        LineRenderer,
        UserInput,
        FSM,
        Tutorial,
        BubbleTalk,
        Storyline,
        Recording,
        Ending,
        MPWaiting
    }

    public enum EMatchMoving : byte
    {
        Beginning,
        Recall,
        Appearance,
        OnEndPiece,
        Moving,
        OnNewPiece,
        Ending
    }

    public enum EMatchPause : byte
    {
        Beginning,
        Pause,
    }

    public enum EMatchPlaying : byte
    {
        Beginning,
        Entering,
        Playing,
        Tutorial,
        UploadReplay,
        WaitToMove,
        StopRecording,
        Storyline,
        OnEndMatch,
        WaitToSendMatch,            //서버에 보낸결과와 - 따로 시뮬레이트 한 결과
        WaitToReceiveResult,
        WaitToEnding,
        WaitingToUploadReplay,
        Done
    }

    /// <summary>
    /// The values are explicit, 0 to 2, so reordering the members does not change their numbers.
    /// </summary>
    public enum EMatchResult : byte
    {
        Win = 0,
        Lose = 1,
        Error = 2
    }

    public enum EMatchState : byte
    {
        Loading,
        Moving,
        Playing,
        Pause,
        Event,
        Ending,
        Intro
    }

    public enum EMineType : byte
    {
        Gold,
        Exp,
        Gem,
    }

    public enum ENodeState : byte
    {
        Unknown   = 0,				// State 정보를 알 수 없음.
        Unavailable,				// 방문 불가.
        Available,					// 방문 가능.
        Completed,					// 방문 완료.
        /// <summary>
        /// Unknow aliases Unknown (0); the remaining states follow implicitly as Unavailable 1,
        /// Available 2 and Completed 3.
        /// </summary>
        Unknow = Unknown,
    }

    /// <summary>
    /// Arena, SuperArena and Campaign share names with EGameMode but not numbers (0, 1, 2 here
    /// against 1, 2, 5 there), so a cast between the two maps to other members.
    /// </summary>
    public enum ENodeType : byte
    {
        Arena = 0,
        SuperArena = 1,
        Campaign = 2,
        Campaign_Main = 3,
        Campaign_Extra = 4,
        Campaign_Elite = 5,
        Crusade_Unknown = 6,				// Crusade NodeType의 값을 알 수 없음.
        Crusade_Normal = 7,
        Crusade_Ancient = 8,
        Crusade_Rune = 9,
        Crusade_Sentry = 10,
        Crusade_Portal = 11,
        Crusade_Hard = 12,
        Crusade_Tower = 13,
        Crusade_Boss = 14,
        Crusade_Treasure = 15,
    }

    public enum ENpcSelectorType
    {
        None,
        CurrentSelector,
        LowestStatSelector,
        HighestStatSelector,
        LowestHPSelector,
        HighestHPSelector,
        LowestHPPercentSelector,    // 10%
        HighestHPPercentSelector,   // 90%
        NearestSelector,
        FarthestSelector,
        AtCrowdedSelector,
        RandomSelector,
        HighestPhysicalDamageSelector,
        LowestFurySelector,
        HighestFurySelector,
        LowestDamageSelector,
        HighestDamageSelector,
    }

	public enum EPVPGameMatchState
    {
		Loading,
		Playing,
		CalculateResult,
		ShowResult,
    }

    /// <summary>
    /// Values run from Connected (0) to EndMatch (11). Each hero-choice phase has a choice, random
    /// and complete step in that numeric order: 3 to 5 for the first phase and 6 to 8 for the
    /// second.
    /// </summary>
    public enum EPVPGameProgression
    {
        Connected,

        DisconnectedChoicePhase,
        HeroChoiceSoloPhase,              // 나의 영웅을 정한다.

        HeroChoiceFirstPhase,           // 다른 영웅을 견제하기위해.
        RandomHeroFirstPhase,			// 다른 유저가 타임아웃인 경우 들어온다.
        HeroChoiceFirstPhaseComplete,	// PVPGamePanel이 SkipCheck (유저의 의사 혹은 타임아웃)를 한고 난 후 불린다.

        HeroChoiceSecondPhase,          // 다른 영웅에 대한 견제 결과에 대한 확인.
        RandomHeroSecondPhase,			// 다른 유저가 타임아웃인 경우 들어온다.
        HeroChoiceSecondPhaseComplete,  // PVPGamePanel이 SkipCheck (유저의 의사 혹은 타임아웃)를 한고 난 후 불린다.

        Ready,							// 로딩 진행중인 상태.
        Playing,						// Simulation 진행중인 상태.
        EndMatch,
    }

    public enum EProjectileFlyType
    {
        Follow,
        Straight,
        Parabol,
        AnimationPath,
    }

    public enum EProjectileState
    {
        Idle,
        Start,
        Flying,
        End,
    }

    public enum EReplayMode : byte
    {
        None = 0,
        ClientRecordMatch   = 1,
        ClientReplay        = 2,
        ServerCheck         = 3,
        /// <summary>
        /// ClientRecordReplay is 4, after ServerCheck (3), so the client modes are not numerically
        /// contiguous.
        /// </summary>
        ClientRecordReplay  = 4,
    }

    /// <summary>
    /// Three bits build every value from 0 to 7. Bit 0 is set in each Alive member and bit 1 in
    /// each Alliance member. Bit 2 is set in All, AllAlive and the WithOutMC members. On distinct
    /// bits, ^ acts like OR.
    /// </summary>
    public enum EScanMode : byte
    {
        /// <summary>
        /// All is 4, bit 2 alone; AoeArea below aliases the same value.
        /// </summary>
        All               = (0x01 << 2),

        AllEnemy          = 0,
        AllAlliance       = (0x01 << 1),
        /// <summary>
        /// 2 ^ 4 gives 6, the alliance bit plus bit 2.
        /// </summary>
        AllAllianceWithOutMC = (0x01 << 1) ^ (0x01 << 2),

        /// <summary>
        /// 1 ^ 4 gives 5, the alive bit plus bit 2.
        /// </summary>
        AllAlive          = (0x01 << 0) ^ (0x01 << 2),

        AllEnemyAlive     = (0x01 << 0),
        AllAllianceAlive  = (0x01 << 1) ^ (0x01 << 0),
        /// <summary>
        /// 2 ^ 4 ^ 1 gives 7, all three bits.
        /// </summary>
        AllAllianceAliveWithOutMC = (0x01 << 1) ^ (0x01 << 2) ^ (0x01 << 0),
        AoeArea = All,
    }

    public enum ESkillBehaviorType : byte 								//순서는 점점 더 상위 유형이 되도록
    {
        NORMAL                      = 0,                                // 모든 상태에 저항을 받음. 움직일 수도 있음, 공격 할 수도 있음

        CHANNELING_INVULNERABLE     = (1 << 0),                         // 무적이 되지만, 움직이거나 공격따위를 할 수 없다.

        /// <summary>
        /// CHANNELING_INVULNERABLE is 1 and CHANNELING_VULNERABLE is 2; no member holds both bits
        /// (3).
        /// </summary>
        CHANNELING_VULNERABLE       = (1 << 1),                         // 무적이 아니지만, 움직이거나 공격따위를 할 수 없다.
    }

    public enum ESkillControllerState : byte
    {
        Begin,
        Activate,                                                       // 스킬 시전 시 바로 실행
        Update,                                                         // 스킬이 종료될 때까지 업데이트하면 됨
        Exit,                                                           // 스킬 종료 직전에 무언가를 하는 상태
        Destroy,                                                        // 넉다운 등의 강제 종료에 의해 스킬 파괴 전에 무언가를 하는 상태
        End
    }

    /// <summary>
    /// The values start at 1, so the default 0 matches no member; an uninitialized field reads as
    /// an unnamed 0, not None.
    /// </summary>
    public enum ESkillDashStop : byte
    {
        None                        = 1,

        Enemy                       = 2,

        Ally                        = 3,

        EnemyAndAlly                = 4,
    }

    public enum ESkillEntry
    {
        OnActivate,
        OnExit,
        OnTriggerEnter,
        OnTriggerExit,
        OnTriggerStay
    }

    /// <summary>
    /// Implicit values: the four skill keys take 0 to 3 and the two item slots take 4 and 5.
    /// </summary>
    public enum ESkillSlotIndex : byte
    {
        SKILL_1,				// 스킬 1번 키
        SKILL_2,				// 스킬 2번 키
        SKILL_ULTIMATE,			// 궁극기
        SKILL_PASSIVE,			// 패시브

        SKILL_ITEM_1,
        SKILL_ITEM_2,
    }

    public enum ESkillSlotState : byte
    {
        Ready,
        Active,
        Countdown,
        Empty
    }

    public enum ESkillSlotType : byte
    {
        NULL,
        PASSIVE,				// 대상은 오로지 시전자에게만
        AREA,					// 반경 내 랜덤 or 일괄 지정.
        UNIT,					// 점 or 객체 1개
        INSTANT,                // 방향만
        INSTANT_NOT_INTERRUPT,  // 방향만, 기절 무시
        POINT,					// 점/다이렉션에
        /// <summary>
        /// NONE aliases NULL (0), the default; the slot kinds take 1 to 6.
        /// </summary>
        NONE = NULL,
    }

    public enum EStunPhysicalType
    {
        Stand,
        KnockUp,
        Force,
        /// <summary>
        /// Raize aliases KnockUp (1) and Stop aliases Force (2).
        /// </summary>
        Raize = KnockUp, Stop = Force
    }

    public enum ETargetType : byte
    {
        NULL,
        ENEMY,
        ALLY,
        RUNE,
        /// <summary>
        /// NONE aliases NULL (0), the default.
        /// </summary>
        NONE = NULL
    }

    public enum ETeam : byte
    {
        TeamA,
        TeamB,
        Neutral,
        None,       // 팀 지정이 필요없을 때 Default
        /// <summary>
        /// TEAM_1 aliases TeamA (0) and TEAM_NEUTRAL aliases Neutral (2), so the default is TeamA,
        /// not None (3).
        /// </summary>
        TEAM_NEUTRAL = Neutral, TEAM_1 = TeamA,
    }

    public enum ETimeCalculate
    {
        Pre,
        Pos,
        /// <summary>
        /// PreTime aliases Pre (0).
        /// </summary>
        PreTime = Pre,
    }

    /// <summary>
    /// Sequential values, not bit flags: Creep (1) | Tower (2) gives 3, which is HeroCreep, so
    /// selections cannot be combined with OR.
    /// </summary>
    public enum ETypeCharacterSelect : byte
    {
        Hero,
        Creep,
        Tower,
        HeroCreep,
        HeroCreepTower,
    }
}    // MOBA
