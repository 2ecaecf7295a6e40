/*
 * Replays a recorded match by feeding timed keyframes from CReplayViewerInfo into the live scene.
 * StartMatch loads the info, resets the clock and switches to Playing. Each FixedUpdate then adds
 * dt to mTotalNodeTime and, while Playing, pops the keyframes PopKeyFrame releases for that time.
 * Each keyframe is dispatched by its header to a Process method, which reads its parameters in a
 * fixed order and creates, moves, animates or decorates entities, particles, line renderers, text
 * and status icons. The MatchStart keyframe enables the on-screen timer and switches camera moves
 * from snapping to tweening. The Pause state opens a popup once and slows time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using JCore.MiniJSON;

public class CReplayViewerMode
{
    /// <summary>
    /// Sub-state of the pause flow: Beginning makes the next paused tick open the popup, after
    /// which it holds at Pause.
    /// </summary>
    private MOBA.EMatchPause mMatchPause;
    private float mPrePauseScaleTime;
    public MOBA.EMatchPause MatchStep { get { return mMatchPause; } set { mMatchPause = value; } }
    private CReplayViewerInfo ReplayViewerInfo;

	#region PRIVATE MEMBER
	/// <summary>
	/// Backing field for Instance; StartMatch overwrites it with the object it is called on, so a
	/// separately constructed viewer becomes the shared one.
	/// </summary>
	private static CReplayViewerMode m_pInstance = null;
	private MOBA.EMatchState mGameState;
	private MOBA.EMatchResult m_eGameResult;
	/// <summary>
	/// Seconds of replay elapsed since StartMatch, grown by dt in FixedUpdate and used as the
	/// cutoff when popping keyframes.
	/// </summary>
	private float mTotalNodeTime;
	/// <summary>
	/// Stays null until the MatchStart keyframe runs _HideLoading, so the timer text is not
	/// refreshed before then.
	/// </summary>
	private CPlayPanel mPlayPanel;
	#endregion

    public CReplayViewerMode()
    {
    }

	/// <summary>
	/// Yes button of the pause popup: restores normal time scale and leaves the replay for the main
	/// menu panel.
	/// </summary>
	void _ClickButtonYes()
	{
		Time.timeScale = 1.0f;

		CAudioManager.Instance.OnActionpharseEnd();
		CUGUIManager.Instance.ShowPanelOfScene("MainMenuPanel", true);
	}

    /// <summary>
    /// No button: restores time scale, relaunches the same replay from its local file and restarts
    /// the UI.
    /// </summary>
    void _ClickButtonNo()
    {
        Time.timeScale = 1.0f;
        JServerManager.Instance.ArenaReplayManager.LaunchReplay(ReplayViewerInfo.LocalFilePath);
        CUGUIManager.Instance.Restart();
    }

    #region UPDATE FUNCTION
    /// <summary>
    /// Runs each fixed step while the match state is Pause. The Beginning case happens once: it
    /// opens the popup, wires its two buttons, remembers the current time scale, sets playback to
    /// 0.5 and moves to Pause, so later ticks do nothing until a button is pressed.
    /// </summary>
    void _UpdatePause()
    {
        switch (mMatchPause)
        {
            case MOBA.EMatchPause.Beginning:
                {
                    CPausePopup pausePopup = CUGUIManager.Instance.ShowPopup("PopupPause", string.Empty) as CPausePopup;
                    pausePopup.SetAction(_ClickButtonYes, _ClickButtonNo);
                    mPrePauseScaleTime = Time.timeScale;
                    Time.timeScale = 0.5f;
                    mMatchPause = MOBA.EMatchPause.Pause;
                }
                break;
            case MOBA.EMatchPause.Pause:
                return;
        }
    }
    #endregion

    /// <summary>
    /// Set false by UpdateMatchInfo and true by the MatchStart keyframe; ProcessOnBattlePiece snaps
    /// the camera while it is false and tweens it while it is true.
    /// </summary>
    public bool IsMatchStart
    {
        set;get;
    }

    /// <summary>
    /// Called from StartMatch after ReplayViewerInfo is loaded. Assault and Crusade replays place
    /// the main camera's parent at the single-piece position from the gameplay config.
    /// </summary>
    void UpdateMatchInfo() 
	{
        if (ReplayViewerInfo.GameType == CReplayManager.EReplayGameType.Assault ||
            ReplayViewerInfo.GameType == CReplayManager.EReplayGameType.Crusade)
        {
            Camera.main.transform.parent.localPosition = CDataManager.Instance.GameplayConfig.Only1PieceCameraPosition;
        }

        IsMatchStart = false;
	}

	void UpdateNodeTime()
	{
		// Elapsed time is truncated to whole seconds before conversion, so 12.9 is passed as 12.
		mPlayPanel.SetTime( CGameUtility.ConvertTime((int)mTotalNodeTime) );
	}

	#region UPDATE FUNCTION
	/// <summary>
	/// Keeps applying keyframes until PopKeyFrame returns false for the current elapsed time, so
	/// one tick may apply many keyframes, in the order they come out.
	/// </summary>
	void _UpdatePlaying()
	{
        CReplayViewerInfo.SReplayKeyframe keyframe;
        while (ReplayViewerInfo.PopKeyFrame(mTotalNodeTime, out keyframe))
        {
            _ProcessKeyFrame(keyframe);
        }

        // Once the info reports the end, the match is quit and the timer is not refreshed on that
        // tick.
        if (ReplayViewerInfo.IsOver())
        {
            CMatchManager.Instance.Quit();
        }
		else if (mPlayPanel != null)
		{
			UpdateNodeTime();
		}
    }
    #endregion

    #region Process keyframe
    /// <summary>
    /// Routes a keyframe by its header; headers without a case are ignored. Every handler reads its
    /// parameters by position, so the order of reads in each one must match the layout of that
    /// keyframe type.
    /// </summary>
    private void _ProcessKeyFrame(CReplayViewerInfo.SReplayKeyframe keyFrame)
    {
        switch (keyFrame.Header)
        {
            case CReplayManager.EReplayCommandHeader.EntityCreate:
                ProcessCreateEntity(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.EntityInfo:
                ProcessUpdateEntity(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.EntityAnimation:
                ProcessPlayAnimation(keyFrame);
                break;

            case CReplayManager.EReplayCommandHeader.SpawnParticles:
                ProcessSpawnParticles(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.UnSpawnParticles:
                ProcessUnSpawnParticles(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.SpawnLineRender:
                ProcessSpawnLineRender(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.UnSpawnLineRender:
                ProcessUnSpawnLineRender(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.SpawnText:
                ProcessSpawnText(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.MatchStart:
                ProcessOnMatchStart(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.BattlePiece:
                ProcessOnBattlePiece(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.StatusIconAdd:
                ProcessStatusIconAdd(keyFrame);
                break;
            case CReplayManager.EReplayCommandHeader.StatusIconRemove:
                ProcessStatusIconRemove(keyFrame);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Params are the entity UDID, then the status ID, both ushort. The status ID, as a decimal
    /// string, keys the text data lookup, and its Icon picks the sprite. The ID is narrowed to a
    /// byte as the icon key, so an ID of 300 would be stored as 44. Non-character entities and
    /// unknown statuses are skipped.
    /// </summary>
    void ProcessStatusIconAdd(CReplayViewerInfo.SReplayKeyframe keyFrame)
    {
        int index = 0;
        ushort entityID = keyFrame.GetAsUShort(index++);
        ushort statusID = keyFrame.GetAsUShort(index++);

        CEntity entity = CEntityManager.Instance.FindEntityByUDID(entityID);
        CCharacter character = entity as CCharacter;
        if (character == null)
            return;

        JTextAP textAP = CDataManager.Instance.GetTextAPByEnum(statusID.ToString(),true);
        if (textAP == null)
            return;

        character.FilledChase.AddStatusIcon(CUGUIAssetManager.LoadIconStatus(textAP.Icon), (byte)statusID);
    }

    /// <summary>
    /// Removes the icon under the same byte-narrowed status ID that ProcessStatusIconAdd used, so
    /// both must receive the same ID.
    /// </summary>
    void ProcessStatusIconRemove(CReplayViewerInfo.SReplayKeyframe keyFrame)
    {
        int index = 0;
        ushort entityID = keyFrame.GetAsUShort(index++);
        ushort statusID = keyFrame.GetAsUShort(index++);

        CEntity entity = CEntityManager.Instance.FindEntityByUDID(entityID);
        CCharacter character = entity as CCharacter;
        if (character == null)
            return;

        character.FilledChase.RemoveStatusIcon((byte)statusID);
    }

    /// <summary>
    /// The only param is a byte piece index, treated as 1-based when a camera position list is
    /// configured (index 1 reads element 0). Without the list, x is centred on the piece count:
    /// with 4 pieces, index 3 and PieceWidth 10, x = (3 - 4 * 0.5) * 10 = 10.
    /// </summary>
    void ProcessOnBattlePiece(CReplayViewerInfo.SReplayKeyframe keyFrame)
    {
        int index = 0;
        byte pieceIndex = keyFrame.GetAsByte(index++);

        var position = Vector3.zero;
        if( CDataManager.Instance.GameplayConfig.ListPieceCameraPosition != null )
        {
            position = CDataManager.Instance.GameplayConfig.ListPieceCameraPosition[pieceIndex - 1];
        }
        else
        {
            position = new Vector3((pieceIndex - CDataManager.Instance.CampaignNodeConfig.Pieces.Length * 0.5f) * CDataManager.Instance.GameplayConfig.PieceWidth, 0.0f, 0.0f);
        }

        // Before MatchStart the camera's parent jumps straight to the piece; afterwards DOTween
        // moves it there over one second.
        if (!IsMatchStart)
        {
            Camera.main.transform.parent.localPosition = position;
        }
        else
        {
            Camera.main.transform.parent.DOLocalMove(position, 1.0f);
        }
    }

    /// <summary>
    /// Marks the match as started and hides the loading background; this also caches the play
    /// panel, which lets the timer start updating.
    /// </summary>
    void ProcessOnMatchStart(CReplayViewerInfo.SReplayKeyframe keyFrame)
    {
        IsMatchStart = true;
		_HideLoading();
	}


    /// <summary>
    /// Params in order: entity type, character ID, entity ID, UDID, name, team byte, extra JSON
    /// string. The UDID is the key later keyframes use to find this entity through
    /// FindEntityByUDID.
    /// </summary>
    void ProcessCreateEntity(CReplayViewerInfo.SReplayKeyframe keyframe)
    {
        int index = 0;
        MOBA.EEntityType entityType = keyframe.GetAsEntityType(index++);
        string charID = keyframe.GetAsString(index++);
        string entityID = keyframe.GetAsString(index++);
        ushort UDID = keyframe.GetAsUShort(index++);
        string name = keyframe.GetAsString(index++);
        byte team = keyframe.GetAsByte(index++);
        string extraData = keyframe.GetAsString(index++);

        // Create entity
        // !! Pass difference team to isPlayer param to use unique unity prefab
        CEntity entity = CEntityManager.Instance.CreateObject(entityType, charID, entityID, true, true, false, UDID, name, 0, 1, (team == 0) ? false : true);

        // Only characters get the extra data, health bar and shadow setup; other entity types are
        // left as created.
        CCharacter character = entity as CCharacter;
        if (character != null)
        {
            ApplyExtraEntityData(character, extraData, charID);
        }
    }

    /// <summary>
    /// Assigns the character's data. When extra is non-empty, it reads the optional JSON keys s, lv
    /// and star, each defaulting to 1. The s value multiplies the current localScale rather than
    /// replacing it, so a prefab at scale 2 with s of 1.5 ends at 3.
    /// </summary>
    void ApplyExtraEntityData(CCharacter character,string extra,string charID)
    {
        CCharacterData data = CDataManager.Instance.GetCharacterData(charID, true);
        character.SetCharacterData(data);
        if (extra != string.Empty)
        {
            Dictionary<string,object> gotObject = Json.Deserialize(extra) as Dictionary<string,object>;
            float extraScale = 1.0f;
            int level = 1;
            int star = 1;
            if (gotObject.ContainsKey("s"))
            {
                extraScale = float.Parse(gotObject["s"].ToString());
            }
            if (gotObject.ContainsKey("lv"))
            {
                level = int.Parse(gotObject["lv"].ToString());
            }
            if (gotObject.ContainsKey("star"))
            {
                star = int.Parse(gotObject["star"].ToString());
            }
            character.ScaleRatio = extraScale;
            character.UnityGameObject.transform.localScale *= extraScale;
            character.ApplyLevelUp(level,star);
        }

		// The health bar prefab follows ScaleRatio: below 1 uses the small variant, above 1 the
		// large one, and exactly 1 the normal one. With an empty extra, ScaleRatio is not set here
		// and keeps whatever value the character already had.
		if (character.ScaleRatio < 1.0f)
		{
			CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseSmall");
		}
		else if (character.ScaleRatio > 1.0f)
		{
			CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChaseLarge");
		}
		else
		{
			CPoolerManager.Instance.UseUGUI_FilledChase(character, "FilledChase");
		}

        JShadowManager.Instance.CreateShadow(character);
    }

    /// <summary>
    /// The UDID is at param 0; the rest is key/value data handed to a per-type handler. Entity
    /// types other than character, projectile and skill are ignored.
    /// </summary>
    void ProcessUpdateEntity(CReplayViewerInfo.SReplayKeyframe keyframe)
    {
        ushort UDID = keyframe.GetAsUShort(0);
        CEntity entity = CEntityManager.Instance.FindEntityByUDID((UInt16)UDID);
        switch(entity.Type)
        {
            case MOBA.EEntityType.Character:
                ProcessUpdateCharacterEntity(keyframe, entity as CCharacter);
                break;
            case MOBA.EEntityType.Projectile:
                ProcessUpdateProjectileController(keyframe, entity as CProjectile);
                break;
            case MOBA.EEntityType.Skill:
                ProcessUpdateSkillController(keyframe, entity as CSkill);
                break;
        }
    }

    /// <summary>
    /// Reads property keys from param 1 on, each followed by its own values, so every case must
    /// consume exactly the values its key carries. An unknown key returns at once, leaving the
    /// remaining params unread and IsReplayMode unset for this keyframe.
    /// </summary>
    void ProcessUpdateCharacterEntity(CReplayViewerInfo.SReplayKeyframe keyframe, CCharacter character)
    {
        int index = 1;
        while( !keyframe.IsOutOfParams(index) )
        {
            CReplayManager.EReplayPropertiesKey properitesKey = (CReplayManager.EReplayPropertiesKey)keyframe.GetAsInt(index++);
            switch (properitesKey)
            {
                case CReplayManager.EReplayPropertiesKey.EActive:
                    {
                        // The active flag arrives as an int; only 1 means enabled.
                        bool enable = keyframe.GetAsInt(index++) == 1 ? true : false;
                        character.SetActive(enable);
                    }
                    break;

                case CReplayManager.EReplayPropertiesKey.EPosition:
                    {
                        float x = keyframe.GetAsFloat(index++);
                        float z = keyframe.GetAsFloat(index++);

                        // -- Currently, We send position in type of Vector2, replace y coordinate with last value.
                        Vector3 position = character.GetPosition();
                        position.x = x;
                        position.z = z;

						character.SetPosition(position);

                        // The gap between the GameObject's transform and the new logical position,
                        // multiplied by INFO_SNAPSHOT_INTERVAL, becomes the interpolation speed of
                        // the CReplayViewerCharacterController the GameObject is expected to
                        // carry. A gap of 2 with an interval of 5 would give 10.
                        Vector3 currentPos = character.UnityGameObject.transform.position;
                        float distance = Vector3.Distance(position, currentPos);
                        float speed = distance * CReplayManager.INFO_SNAPSHOT_INTERVAL;
                        CReplayViewerCharacterController v = character.UnityGameObject.GetComponent<CReplayViewerCharacterController>();
                        v.ReplayInterpolation = speed;
                    }
                    break;

                case CReplayManager.EReplayPropertiesKey.ERotation:
                    {
                        // Rotation is an int of degrees about the world up axis, so only yaw is
                        // replayed.
                        int angle = keyframe.GetAsInt(index++);
                        character.SetRotation(Quaternion.AngleAxis(angle, Vector3.up));
                    }
                    break;

                case CReplayManager.EReplayPropertiesKey.EHP:
                    {
                        int hp = keyframe.GetAsInt(index++);
                        character.SetHealth(hp);
                    }
                    break;

                case CReplayManager.EReplayPropertiesKey.EFurry:
                {
                    float furry = keyframe.GetAsFloat(index++);
                    character.DirtySetFurry(furry);
                }
                    break;

                case CReplayManager.EReplayPropertiesKey.ECharData:
                    {
                        // The payload is a field-count byte followed by that many field-byte/float
                        // pairs. Both halves of a pair are read before the attribute lookup, so a
                        // field the character lacks is skipped without shifting later reads.
                        byte fieldCount = keyframe.GetAsByte(index++);
                        for (int i = 0; i < fieldCount; ++i)
                        {
                            var field = (MOBA.EEntityDataFields)keyframe.GetAsByte(index++);
                            var val = keyframe.GetAsFloat(index++);
                            CCharacterData charData = character.GetCharacterData();
                            JNetworkLayer.JObjectProperties<float> objectProperties = charData.GetAttribute(field);
                            if (objectProperties == null)
                                continue;
                            objectProperties.RemoveAllModifier();
                            objectProperties.SetObjectValue(val, true);
                        }
                    }
                    break;

                case CReplayManager.EReplayPropertiesKey.ETeam:
                    {
                        // Team changes are mirrored onto the health bar when one exists.
                        MOBA.ETeam team = (MOBA.ETeam)keyframe.GetAsByte(index++);
                        character.SetTeam(team);
                        if (character.FilledChase != null)
                        {
                            character.FilledChase.SetTeam(team);
                        }
                    }
                    break;

                default:
                    return;
            }
        }
        // Reached only when every key in the keyframe was recognised.
        character.IsReplayMode = true;
    }

    /// <summary>
    /// Uses the same key/value layout as the character handler, with two differences: an unknown
    /// key consumes only itself, so the loop reads the next param as a key, and every call ends by
    /// setting IsReplayMode.
    /// </summary>
    void ProcessUpdateProjectileController(CReplayViewerInfo.SReplayKeyframe keyframe, CProjectile projectile)
    {
        int index =1;
        while( !keyframe.IsOutOfParams(index))
        {
            CReplayManager.EReplayPropertiesKey properitesKey = (CReplayManager.EReplayPropertiesKey)keyframe.GetAsInt(index++);
            switch (properitesKey)
            {
                case CReplayManager.EReplayPropertiesKey.EActive:
                    {
                        bool enable = keyframe.GetAsInt(index++) == 1 ? true : false;
                        // When a hidden projectile is switched on, IsReplayMode is cleared before
                        // SetActive and set back to true at the end of this method.
                        if( !projectile.UnityGameObject.activeSelf && enable )
                        {
                            projectile.IsReplayMode = false;
                        }
                        projectile.SetActive(enable);

                    }
                    break;

                // Projectiles carry a full x, y, z position, unlike characters and skills.
                case CReplayManager.EReplayPropertiesKey.E3DPosition:
                    {
                        float x = keyframe.GetAsFloat(index++);
                        float y = keyframe.GetAsFloat(index++);
                        float z = keyframe.GetAsFloat(index++);

                        Vector3 pos = projectile.GetPosition();
                        pos.x = x;pos.y = y;pos.z = z;


                        projectile.SetPosition(pos);

                        // Calculate interpolation
                        Vector3 currentPos = projectile.UnityGameObject.transform.position;
                        float distance = Vector3.Distance(pos, currentPos);
                        float speed = distance * CReplayManager.INFO_SNAPSHOT_INTERVAL;
                        CReplayViewerProjectileController v = projectile.UnityGameObject.GetComponent<CReplayViewerProjectileController>();
                        v.ReplayInterpolation = speed;
                    }
                    break;

                case CReplayManager.EReplayPropertiesKey.E3DRotation:
                    {
                        // The four floats are raw quaternion components in x, y, z, w order, not
                        // Euler angles.
                        float angleX = keyframe.GetAsFloat(index++);
                        float angleY = keyframe.GetAsFloat(index++);
                        float angleZ = keyframe.GetAsFloat(index++);
                        float angleW = keyframe.GetAsFloat(index++);
                        projectile.SetRotation(new Quaternion(angleX,angleY,angleZ,angleW));
                    }
                    break;

                default:
                    break;
            }

        }
        projectile.IsReplayMode = true;
    }

    /// <summary>
    /// Skills take active, 2D position and yaw like characters, but get no interpolation and no
    /// IsReplayMode flag.
    /// </summary>
    void ProcessUpdateSkillController(CReplayViewerInfo.SReplayKeyframe keyframe, CSkill skill)
    {
        int index = 1;
        while (!keyframe.IsOutOfParams(index))
        {
            CReplayManager.EReplayPropertiesKey properitesKey = (CReplayManager.EReplayPropertiesKey)keyframe.GetAsInt(index++);
            switch (properitesKey)
            {
                case CReplayManager.EReplayPropertiesKey.EActive:
                    {
                        bool enable = keyframe.GetAsInt(index++) == 1 ? true : false;
                        skill.SetActive(enable);
                    }
                    break;

                case CReplayManager.EReplayPropertiesKey.EPosition:
                    {
                        float x = keyframe.GetAsFloat(index++);
                        float z = keyframe.GetAsFloat(index++);

                        // -- Currently, We send position in type of Vector2, replace y coordinate with last value.
                        Vector3 position = skill.GetPosition();
                        position.x = x;
                        position.z = z;

						skill.SetPosition(position);
                    }
                    break;

                case CReplayManager.EReplayPropertiesKey.ERotation:
                    {
                        int angle = keyframe.GetAsInt(index++);
						skill.SetRotation(Quaternion.AngleAxis(angle, Vector3.up));
                    }
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Params are the UDID, an animation state int and, when present, a playback speed that
    /// otherwise defaults to 1.
    /// </summary>
    void ProcessPlayAnimation(CReplayViewerInfo.SReplayKeyframe keyframe)
    {
        int index = 0;
        ushort UDID = keyframe.GetAsUShort(index++);
        int animState = keyframe.GetAsInt(index++);
        float animSpeed = 1.0f;
        if( !keyframe.isOutOfRange(index) )
        {
            animSpeed = keyframe.GetAsFloat(index++);
        }

        CEntity entity = CEntityManager.Instance.FindEntityByUDID(UDID);
        CCharacter character = entity as CCharacter;
        if (character == null)
            return;

        // The state passes through sbyte first, so values above 127 wrap negative: 255 becomes -1.
        character.CharController.SetAnimState((MOBA.EAnimState)(sbyte)animState, animSpeed);
    }



    /// <summary>
    /// Params are a return-mode byte, the owner UDID and an int guid. The guid's decimal string
    /// finds the pooled particle. Modes 1 to 4 pick the pooler's return method; any other mode
    /// leaves the particle in place.
    /// </summary>
    void ProcessUnSpawnParticles(CReplayViewerInfo.SReplayKeyframe keyframe)
    {
        int index = 0;
        byte type = keyframe.GetAsByte(index++);
        ushort UDID = keyframe.GetAsUShort(index++);
        int guid = keyframe.GetAsInt(index++);

        GameObject particle = CPoolerManager.Instance.FindParticleByUDID(UDID, guid.ToString());
        if (particle == null)
            return;

        switch (type)
        {
            case 1:
                CPoolerManager.Instance.ReturnParticle(particle);
                break;
            case 2:
                CPoolerManager.Instance.ReturnParticleImmediate(particle);
                break;
            case 3:
                CPoolerManager.Instance.ReturnParticleByCount(particle);
                break;
			case 4:
				CPoolerManager.Instance.ReturnParticleInstance(particle);
				break;
        }
    }

    /// <summary>
    /// The first byte picks the layout. Each layout ends with a uint UDID that is narrowed to
    /// ushort before being stored on the particle, so only its low 16 bits survive. Unknown layouts
    /// read nothing further.
    /// </summary>
    void ProcessSpawnParticles(CReplayViewerInfo.SReplayKeyframe keyframe)
    {
        int index = 0;
        byte type = keyframe.GetAsByte(index++);
        switch (type)
        {
			// With entity
            case 1:
                {
                    ushort entityID = keyframe.GetAsUShort(index++);
                    string nameEffect = keyframe.GetAsString(index++);
                    int durationInMiliseconds = keyframe.GetAsInt(index++);
                    uint UDID = keyframe.GetAsUInt(index++);

                    CEntity entity = CEntityManager.Instance.FindEntityByUDID(entityID);
                    // Entity-attached particles are dropped if the owner is gone.
                    if( entity == null )
                        return;

                    var go = CPoolerManager.Instance.UseParticle( entity , nameEffect, durationInMiliseconds);
                    if (null != go)
                    {
                        CPoolerObjectParticle component = go.GetComponent<CPoolerObjectParticle>();
                        component.setUDID((ushort)UDID);
                    }
                }
                break;

			// With fixed position
            case 2:
                {
                    float x = keyframe.GetAsFloat(index++);
                    float y = keyframe.GetAsFloat(index++);
					float z = keyframe.GetAsFloat(index++);
                    var position = new Vector3(x, y, z);
                    string nameEffect = keyframe.GetAsString(index++);
                    int durationInMiliseconds = keyframe.GetAsInt(index++);
                    uint UDID = keyframe.GetAsUInt(index++);

                    var go = CPoolerManager.Instance.UseParticle(position, nameEffect, durationInMiliseconds, false);
                    if (null != go)
                    {
                        CPoolerObjectParticle component = go.GetComponent<CPoolerObjectParticle>();
                        component.setUDID((ushort)UDID);
                    }
                }
                break;
        }
    }



    /// <summary>
    /// Params are the source UDID and dummy type, the target UDID and dummy type, effect name,
    /// float lifetime and ushort UDID. Both entities must exist and carry a CDummyMapping; the line
    /// is stretched between the two chosen dummy transforms.
    /// </summary>
    void ProcessSpawnLineRender(CReplayViewerInfo.SReplayKeyframe keyframe)
    {
        int index = 0;
        ushort fromEntityID = keyframe.GetAsUShort(index++);
        EDummyType fromDummyType = (EDummyType)keyframe.GetAsByte(index++);

        ushort toEntityID = keyframe.GetAsUShort(index++);
        EDummyType toDummyType = (EDummyType)keyframe.GetAsByte(index++);

        string nameEffect = keyframe.GetAsString(index++);
        float lifetime = keyframe.GetAsFloat(index++);
        ushort UDID = keyframe.GetAsUShort(index++);

		CEntity fromEntity = CEntityManager.Instance.FindEntityByUDID(fromEntityID) ;
		CEntity toEntity = CEntityManager.Instance.FindEntityByUDID(toEntityID) ;
        if (fromEntity == null || toEntity == null)
            return;

        CDummyMapping fromMapping = fromEntity.UnityGameObject.GetComponent<CDummyMapping>();
        CDummyMapping toMapping = toEntity.UnityGameObject.GetComponent<CDummyMapping>();

        if (fromMapping == null || toMapping == null)
            return;

        var fromTran = fromMapping.GetDummy(fromDummyType).transform;
        var toTran = toMapping.GetDummy(toDummyType).transform;

        var go = CPoolerManager.Instance.UseLineRenderer(fromTran, toTran, nameEffect,lifetime);
        if (null != go)
        {
            CPoolerObjectParticle component = go.GetComponent<CPoolerObjectParticle>();
            if (component != null)
                component.setUDID((ushort)UDID);
        }
    }

    /// <summary>
    /// Looks the line up by its UDID together with the effect name, and returns it to the pool if
    /// found.
    /// </summary>
    void ProcessUnSpawnLineRender(CReplayViewerInfo.SReplayKeyframe keyframe)
    {
        int index = 0;
        string  nameEffect = keyframe.GetAsString(index++);
        ushort UDID = keyframe.GetAsUShort(index++);

        GameObject lineRenderer = CPoolerManager.Instance.FindParticleByUDID(UDID,nameEffect);
        if (lineRenderer == null)
            return;

        CPoolerManager.Instance.ReturnLineRenderer(lineRenderer);
    }


    /// <summary>
    /// Params are the owner UDID, name, text, colour, font size, track and extra.
    /// </summary>
    void ProcessSpawnText(CReplayViewerInfo.SReplayKeyframe keyframe)
    {
        int index = 0;
        ushort entityID = keyframe.GetAsUShort(index++);
        string name = keyframe.GetAsString(index++);
        string text = keyframe.GetAsString(index++);
        string color = keyframe.GetAsString(index++);
        int fontSize = keyframe.GetAsInt(index++);
        string track = keyframe.GetAsString(index++);
        string extra = keyframe.GetAsString(index++);

        // Colour arrives as dot-separated 0-255 components; for example, 255.128.0 gives r 1, g
        // about 0.502 and b 0.
        string[] colors = color.Split(new string[] { "." }, StringSplitOptions.None);
		Color textColor = new Color();
		textColor.r = int.Parse( colors[0] ) / 255.0f;
		textColor.g = int.Parse( colors[1] ) / 255.0f;
		textColor.b = int.Parse( colors[2] ) / 255.0f;

        CCharacter character = CEntityManager.Instance.FindEntityByUDID(entityID) as CCharacter;
        if (character == null)
            return;

        CPoolerManager.Instance.UseUGUI_Text(character, name, text, textColor, (int)fontSize, track,extra);
    }
    #endregion
    #region PUBLIC MEMBER
    public MOBA.EMatchState State
	{
		get {return mGameState;}
		set{mGameState=value;}
	}
	public float TotalNodeTime 
	{
		get { return mTotalNodeTime; }
	}
	/// <summary>
	/// Created lazily on first access; StartMatch later rebinds it to the instance it runs on.
	/// </summary>
	public static CReplayViewerMode Instance
	{
		get { if (m_pInstance == null) { m_pInstance = new CReplayViewerMode(); } return m_pInstance; }
	}
	#endregion
	/// <summary>
	/// Must run before FixedUpdate: it loads ReplayViewerInfo, which the playing and pause paths
	/// read, and restarts the elapsed clock at 0.
	/// </summary>
	public void StartMatch()
	{
		m_pInstance = this;
        ReplayViewerInfo = CDataManager.Instance.ReplayViewerInfo;
		mGameState = MOBA.EMatchState.Playing;
		mTotalNodeTime = 0.0f;
        UpdateMatchInfo();
	}
	/// <summary>
	/// Elapsed time grows on every call regardless of state, including while paused; states other
	/// than Playing and Pause only advance the clock.
	/// </summary>
	public void FixedUpdate(float dt)
	{
		mTotalNodeTime += dt;

		switch(mGameState)
		{
            case MOBA.EMatchState.Playing:
				{
                    _UpdatePlaying();
				}
				break;
            case MOBA.EMatchState.Pause:
                {
                    _UpdatePause();
                }
				break;
		}
	}

	#region COMPLETE NODE FUNCTION
	/// <summary>
	/// Fetches and caches the play panel, then hides its loading background; if the panel is
	/// absent, mPlayPanel stays null.
	/// </summary>
	void _HideLoading()
	{
		mPlayPanel = CUGUIManager.Instance.GetPanel("PlayPanel") as CPlayPanel;
		if( mPlayPanel != null )
		{
			mPlayPanel.mLoadingBackground.gameObject.SetActive( false );
		}
	}

	#endregion

}
