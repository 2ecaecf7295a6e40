/*
 * Keeps a single registry of the live simulation entities. CreateObject builds a Unity GameObject
 * with the right controller component and wraps it in a CCharacter, CInput, CProjectile or CSkill.
 * AddEntity then records it in the master list, the character list and a lookup array indexed by
 * UDID. UDID lookups read that array directly, while searches by name, index, team or type walk
 * the lists. FixedUpdate forwards each tick to every entity, and Reset calls OnDestroy on each
 * entity before clearing every collection.
 */
using MOBA;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CEntityManager
{
    /// <summary>
    /// Size of the UDID lookup array. FindEntityByUDID and UpdateLookupTable index it directly with
    /// the UDID, so only UDIDs 0 to 254 have a slot.
    /// </summary>
    private const int LOOKUPTABLE_SIZE = 255;
    /// <summary>
    /// Master list in creation order; FixedUpdate and the name, type and input searches walk it.
    /// </summary>
    private List<CEntity> mListEntity = null;
    /// <summary>
    /// Subset of mListEntity that holds only Character entities; AddEntity fills it.
    /// </summary>
    private List<CCharacter> mListCharacter = null;
    /// <summary>
    /// This class only clears or removes from the owner and enemy lists and never adds to them, so
    /// any filling happens through the live lists the properties return.
    /// </summary>
    private List<CCharacter> mListOwnerCharacter = null;
    private List<CCharacter> mListOwnerAssistant = null;
    private List<CCharacter> mListOwnerHero = null;
    private List<CCharacter> mListOwnerPet = null;
    private List<CCharacter> mListEnemyCharacter = null;
    private List<CCharacter> mListEnemyAssistant = null;
    private List<CCharacter> mListEnemyHero = null;
    private List<CCharacter> mListEnemyPet = null;
    /// <summary>
    /// Per-piece buckets: the outer index is the piece index, and each inner list collects the
    /// characters passed to SetAlly or SetEnemy for that piece.
    /// </summary>
    private List<List<CCharacter>> mListAllyByPiece = null;
    private List<List<CCharacter>> mListEnemyByPiece = null;
    private CCharacter mAncient;
    private CCharacter mTower;
    /// <summary>
    /// Slot array keyed by UDID; a null slot means no registered entity has that UDID.
    /// </summary>
    private CEntity[] mLookupTable = null;
    public CEntityManager()
    {
        // Any direct construction replaces the static instance, so the newest manager becomes what
        // Instance returns.
        mInstance = this;
        mListEntity = new List<CEntity>();
        mListCharacter = new List<CCharacter>();
        mListOwnerCharacter = new List<CCharacter>();
        mListOwnerAssistant = new List<CCharacter>();
        mListOwnerHero = new List<CCharacter>();
        mListOwnerPet = new List<CCharacter>();
        mListEnemyCharacter = new List<CCharacter>();
        mListEnemyAssistant = new List<CCharacter>();
        mListEnemyHero = new List<CCharacter>();
        mListEnemyPet = new List<CCharacter>();
        mListAllyByPiece = new List<List<CCharacter>>();
        mListEnemyByPiece = new List<List<CCharacter>>();
        mLookupTable = new CEntity[LOOKUPTABLE_SIZE];
    }

    #region Properties
    /// <summary>
    /// The properties hand out the manager's own lists rather than copies, so callers that add or
    /// remove entries change the manager's state.
    /// </summary>
    public List<CEntity> Entities { get { return mListEntity; } }
    public List<CCharacter> Characters { get { return mListCharacter; } }
    public List<CCharacter> OwnerCharacters { get { return mListOwnerCharacter; } }
    public List<CCharacter> OwnerAssistants { get { return mListOwnerAssistant; } }
    public List<CCharacter> OwnerHeroes { get { return mListOwnerHero; } }
    public List<CCharacter> OwnerPets { get { return mListOwnerPet; } }
    public List<CCharacter> EnemyCharacters { get { return mListEnemyCharacter; } }
    public List<CCharacter> EnemyAssistants { get { return mListEnemyAssistant; } }
    public List<CCharacter> EnemyHeroes { get { return mListEnemyHero; } }
    public List<CCharacter> EnemyPets { get { return mListEnemyPet; } }
    public CCharacter Ancient { get { return mAncient; } set { mAncient = value; } }
    public CCharacter Tower { get { return mTower; } set { mTower = value; } }
    public List<List<CCharacter>> ListEnemyByPiece { get { return mListEnemyByPiece; } }

    #endregion

    #region Public Functinos
    /// <summary>
    /// Appends every alive character of the given team to filter without clearing it first, so
    /// existing entries stay and repeated calls add duplicates.
    /// </summary>
    public void FilterActiveCharacterByTeam(List<CCharacter> filter, ETeam team)
    {
        for (int i = 0; i < mListCharacter.Count; i++)
        {
            if (mListCharacter[i].IsAlive() && mListCharacter[i].Team == team)
            {
                filter.Add(mListCharacter[i]);
            }
        }
    }

    /// <summary>
    /// Uses the same test as FilterActiveCharacterByTeam but only counts the matches, so no list is
    /// needed.
    /// </summary>
    public int CountActiveCharacterByTeam(ETeam team)
    {
        int count = 0;
        for (int i = 0; i < mListCharacter.Count; i++)
        {
            if (mListCharacter[i].IsAlive() && mListCharacter[i].Team == team)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Same as FilterActiveCharacterByTeam without the team test; it also appends without clearing.
    /// </summary>
    public void FilterActiveCharacter(List<CCharacter> filter)
    {
        for (int i = 0; i < mListCharacter.Count; i++)
        {
            if (mListCharacter[i].IsAlive())
            {
                filter.Add(mListCharacter[i]);
            }
        }
    }

    /// <summary>
    /// Grows the bucket list with empty lists until pieceIndex exists, then appends. For example,
    /// on an empty manager SetAlly(2, c) creates buckets 0, 1 and 2 and puts c in bucket 2. A
    /// negative index skips the loop, and the indexer then throws ArgumentOutOfRangeException.
    /// </summary>
    public void SetAlly(int pieceIndex, CCharacter entity)
    {
        while (pieceIndex >= mListAllyByPiece.Count)
        {
            mListAllyByPiece.Add(new List<CCharacter>());
        }
        mListAllyByPiece[pieceIndex].Add(entity);
    }

    /// <summary>
    /// Returns null rather than an empty list for an index that has no bucket; otherwise it returns
    /// the live bucket itself.
    /// </summary>
    public List<CCharacter> GetAllies(int pieceIndex)
    {
        if (pieceIndex < 0 || pieceIndex >= mListAllyByPiece.Count)
        {
            return null;
        }
        return mListAllyByPiece[pieceIndex];
    }

    /// <summary>
    /// Mirrors SetAlly for the enemy buckets, including the growth rule.
    /// </summary>
    public void SetEnemy(int pieceIndex, CCharacter entity)
    {
        while (pieceIndex >= mListEnemyByPiece.Count)
        {
            mListEnemyByPiece.Add(new List<CCharacter>());
        }
        mListEnemyByPiece[pieceIndex].Add(entity);
    }

    public List<CCharacter> GetEnemies(int pieceIndex)
    {
        if (pieceIndex < 0 || pieceIndex >= mListEnemyByPiece.Count)
        {
            return null;
        }
        return mListEnemyByPiece[pieceIndex];
    }
    #endregion

    #region Static Functions
    /// <summary>
    /// Guards lazy creation in Instance so that two threads cannot both construct a manager.
    /// </summary>
    private static object m_pSingletonLock = new object();
    private static CEntityManager mInstance;
    public static CEntityManager Instance
    {
        get
        {
            lock (m_pSingletonLock)
            {
                if (mInstance == null)
                {
                    mInstance = new CEntityManager();
                }
                return mInstance;
            }
        }
    }

    /// <summary>
    /// OnDestroy runs on every entity before any list is cleared, so entity teardown still sees the
    /// full registry. The lookup table is replaced rather than cleared, which also empties every
    /// slot.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < mListEntity.Count; i++)
        {
            mListEntity[i].OnDestroy();
        }
        mListEntity.Clear();
        mListCharacter.Clear();
        mListOwnerCharacter.Clear();
        mListOwnerAssistant.Clear();
        mListOwnerHero.Clear();
        mListOwnerPet.Clear();
        mListEnemyCharacter.Clear();
        mListEnemyAssistant.Clear();
        mListEnemyHero.Clear();
        mListEnemyPet.Clear();
        mListAllyByPiece.Clear();
        mListEnemyByPiece.Clear();
        mLookupTable = new CEntity[LOOKUPTABLE_SIZE];
    }

    /// <summary>
    /// Resets the current instance and drops it, so the next Instance access builds a fresh
    /// manager; this expects an instance to exist.
    /// </summary>
    public static void DestroyInstance()
    {
        mInstance.Reset();
        mInstance = null;
    }
    #endregion

    #region Create Object.
    /// <summary>
    /// Builds the GameObject and controller for the requested type, wraps it in an entity and
    /// registers it. It returns null when AddEntity rejects a duplicate UDID. Rune also yields
    /// null, because its case only breaks.
    /// </summary>
    public CEntity CreateObject(EEntityType type, string id, string extraData, bool isControl, bool isServer, bool isRemote, ushort index = 0, string modelID = "", int MpController = 0, int replayViewer = 0, bool isBoss = false)
    {
        switch (type)
        {
            case EEntityType.Character:
                {
                    // Character prefabs are loaded by model id from this resource folder; a
                    // missing prefab throws before anything is instantiated.
                    string path = "Prefabs/Characters/" + modelID;
                    if (CDlcUtility.GetPrefab(path, ".prefab") == null)
                        throw new Exception("[" + GetType() + "] Could not create Prefab[Character] at " + path + ".");

                    GameObject clone = UnityEngine.Object.Instantiate(CDlcUtility.GetPrefab(path, ".prefab")) as GameObject;
                    clone.name = id;
                    CGameUtility.OrganizeHierarchy("GameManager", type, clone);

                    // Only model ids starting with 'h' get their skinned meshes combined. The LOD
                    // comes from the quality setting and is one lower for bosses.
                    if (modelID[0] == 'h')
                    {
                        int lod = (int)JAutoQualitySetting.GetInstance().QualityCharacterLOD;
                        if (isBoss)
                            --lod;
                        // A non-empty extraData is a skin list split on '|', so "a|b" gives two
                        // skins; an empty one falls back to the model's default skins.
                        if (extraData.Length > 0)
                            CSkinnedMeshUtility.Instance.Combine(clone, lod, modelID, extraData.Split('|'), true, true);
                        else
                            CSkinnedMeshUtility.Instance.Combine(clone, lod, modelID, CSkinManager.GetDefaultSkins(modelID));
                    }

					// MpController takes precedence over replayViewer when both are 1.
					if (MpController == 1)
						clone.AddComponent<CCharacterControllerMP>();
					else if (replayViewer == 1)
						clone.AddComponent<CReplayViewerCharacterController>();
					else
						clone.AddComponent<CCharacterController>();
                    CCharacter character = new CCharacter(EEntityType.Character, id, clone, isControl, isServer, isRemote, index);
					character.RegisterObjectProperties();
                    // Characters are not reported to CReplayManager, unlike the input, projectile
                    // and skill cases.
                    return AddEntity(character) ? character : null;
                }
            case EEntityType.UserInput:
                {
                    GameObject clone = new GameObject("UserInput");
                    CGameUtility.OrganizeHierarchy("GameManager", type, clone);
					
					if (MpController == 1)
						clone.AddComponent<CInputControllerMP>();
					else
				        clone.AddComponent<CInputController>();
                    CInput entity = new CInput(EEntityType.UserInput, id, clone, true, true, false);
					entity.RegisterObjectProperties();

                    CEntity SharedP2PEntity = AddEntity(entity) ? entity : null;

                    // The replay manager is told about the entity only after registration
                    // succeeded.
                    if (SharedP2PEntity != null)
                        CReplayManager.Instance.OnCreateEntity(entity, (byte)type, id, extraData, index, modelID);
                    return SharedP2PEntity;
                }
            case EEntityType.Rune: break;
            case EEntityType.Projectile:
                {
                    GameObject clone = new GameObject(id);
                    CGameUtility.OrganizeHierarchy("GameManager", type, clone);
                    if (replayViewer == 1)
                        clone.AddComponent<CReplayViewerProjectileController>();
                    else
                        clone.AddComponent<CProjectileController>();
                    CProjectile entity = new CProjectile(EEntityType.Projectile, id, clone, true, true, false);
					entity.RegisterObjectProperties();

                    CEntity SharedP2PEntity = AddEntity(entity) ? entity : null;

                    if (SharedP2PEntity != null)
                        CReplayManager.Instance.OnCreateEntity(entity, (byte)type, id, extraData, index, modelID);
                    return SharedP2PEntity;
                }
            case EEntityType.Skill:
                {
                    GameObject clone = new GameObject(id);
                    CGameUtility.OrganizeHierarchy("GameManager", type, clone);
                    if (replayViewer == 1)
                        clone.AddComponent<CReplayViewerSkillController>();
                    else
                        clone.AddComponent<CSkillController>();
                    CSkill entity = new CSkill(EEntityType.Skill, id, clone, true, true, false);
					entity.RegisterObjectProperties();

                    CEntity SharedP2PEntity = AddEntity(entity) ? entity : null;

                    if (SharedP2PEntity != null)
                        CReplayManager.Instance.OnCreateEntity(entity, (byte)type, id, extraData, index, modelID);
                    return SharedP2PEntity;
                }
            // Any type without a case throws, so the final return is reached only through the Rune
            // case.
            default: throw new Exception("[CEntityManager] Could not create null EntityType Object");
        }
        return null;
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Rejects an entity whose UDID already has a slot, logging an error and leaving every list
    /// unchanged. Otherwise it appends to the master list, adds characters to the character list,
    /// and fills the lookup slot.
    /// </summary>
    private bool AddEntity(CEntity entity)
    {
        if (FindEntityByUDID(entity.UDID) != null)
        {
            UnityEngine.Debug.LogError("Duplicate UDID " + entity.UDID);
            return false;
        }
        mListEntity.Add(entity);
        if (entity.Type == EEntityType.Character)
        {
            mListCharacter.Add(entity as CCharacter);
        }
        UpdateLookupTable(entity);
        return true;
    }

    /// <summary>
    /// Removes the entity from the master list, from the character list and the owner character,
    /// hero and pet lists, and then clears its UDID slot.
    /// </summary>
    public void RemoveEntity(CEntity entity)
    {
        mListEntity.Remove(entity);
        if (entity.Type == EEntityType.Character)
        {
            CCharacter character = entity as CCharacter;
            mListCharacter.Remove(character);
            mListOwnerCharacter.Remove(character);
            mListOwnerHero.Remove(character);
            mListOwnerPet.Remove(character);
        }
        UpdateLookupTable(entity, true);
    }

    /// <summary>
    /// Writes or clears the slot at the entity's UDID. Removal nulls the slot whichever entity
    /// currently occupies it.
    /// </summary>
    private void UpdateLookupTable(CEntity entity, bool isRemove = false)
    {
        if (isRemove)
        {
            mLookupTable[entity.UDID] = null;
        }
        else
        {
            mLookupTable[entity.UDID] = entity;
        }
    }

    /// <summary>
    /// Orders by UDID: returns 1 when the entity's UDID is larger, -1 when it is smaller and 0 when
    /// they are equal.
    /// </summary>
    private int CompareEntity(CEntity entity, ushort udid)
    {
        if (entity.UDID > udid)
        {
            return 1;
        }
        else if (entity.UDID < udid)
        {
            return -1;
        }
        return 0;
    }

    private int CompareEntity(CEntity a, CEntity b)
    {
        if (a.UDID > b.UDID)
        {
            return 1;
        }
        else if (a.UDID < b.UDID)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Constant-time lookup that indexes the slot array; it returns null for an unused UDID.
    /// </summary>
    public CEntity FindEntityByUDID(ushort udid)
    {
        return mLookupTable[udid];
    }

    /// <summary>
    /// Linear search over characters only; returns the first one whose Index matches.
    /// </summary>
    public CCharacter FindEntityByIndex(ushort index)
    {
        for (int i = 0; i < mListCharacter.Count; i++)
        {
            if (mListCharacter[i].Index == index)
            {
                return mListCharacter[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Scans every entity and returns the first CInput whose team matches; the as-cast skips
    /// entities that are not inputs.
    /// </summary>
    public CInput FindInputEntityByTeam(ETeam team)
    {
        for (int i = 0, iMax = mListEntity.Count; i < iMax; i++)
        {
            CInput p2p = mListEntity[i] as CInput;
            if (p2p == null) continue;

            if (p2p.GetTeam() == team)
            {
                return p2p;
            }
        }

        return null;
    }

    public CEntity FindEntityByName(string name)
    {
        for (int i = 0, iMax = mListEntity.Count; i < iMax; i++)
        {
            if (mListEntity[i].Name == name)
            {
                return mListEntity[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Clears output first, unlike the Filter methods, then appends the matches in creation order.
    /// </summary>
    public void FindEntitiesByType(EEntityType type, List<CEntity> output)
    {
        output.Clear();
        for (int i = 0, iMax = mListEntity.Count; i < iMax; i++)
        {
            if (mListEntity[i].Type == type)
            {
                output.Add(mListEntity[i]);
            }
        }
    }

    #endregion

    #region Frame Update
    /// <summary>
    /// The count is read once, so entities added during the pass are first updated on the next
    /// tick.
    /// </summary>
    public void FixedUpdate(float dt)
    {
        {
            CEntity entity;
            for (int i = 0, iMax = mListEntity.Count; i < iMax; i++)
            {
                entity = mListEntity[i];
                entity.FixedUpdate(dt);
            }
        }
    }
    #endregion
}
