/*
 * Handles multiplayer input in two ways. When the local entity's commands change, they are handed
 * to the multiplayer mode, scanned to hide touch markers, and then cleared. Each incoming command
 * is also decoded by opcode into character actions, which are queued on the entity the command
 * names. Decoding reads payload fields in a fixed order, so any change to a command's layout must
 * be matched by the reading side here. Missing entities and unknown opcodes raise exceptions.
 */
using System;

public class CInputControllerMP : CInputController
{
    public override void OnInputCommandChange()
    {
        // If any guard fails (no entity, no multiplayer mode, control inactive), the pending
        // commands stay untouched, because the reset at the end is skipped as well.
        if ( m_pEntity == null )
        {
            return;
        }

        if ( CMatchManager.Instance.GetMultiMode == null )
        {
            return;
        }

        if ( !IsControlActive() )
        {
            return;
        }

        // The multiplayer mode gets the entity before the scan below rewinds and reads its
        // commands.
        CMatchManager.Instance.GetMultiMode.OnClientInput( m_pEntity );

        CInputCommandList pCommands = m_pEntity.GetInputCommand();

        for ( int i = 0; i < pCommands.Commands.Count; ++i )
        {
            CInputCommand pCommand = pCommands.Commands[ i ];
            // Rewinds the read cursor so the scan starts at the payload's first field, whatever
            // earlier reads left behind.
            pCommand.Offset = 0;

            if ( pCommand.OpCode == MOBA.EInputCommand.SELECT_POINT ||
                 pCommand.OpCode == MOBA.EInputCommand.SELECT_TARGET )
            {
                // Reads the first UInt16 of the payload; UpdateInputCommand reads that same slot
                // as the acting character's ID for both opcodes. An ID with no entity just skips
                // the marker call.
                UInt16 uiTargetID = pCommand.ReadUInt16();
                CEntity pTargetEntity = CEntityManager.Instance.FindEntityByUDID( uiTargetID );

                if ( pTargetEntity != null )
                {
                    m_pTouchInput.ProcessHideMarkerMP( pTargetEntity );
                }
            }
        }

        // Runs only after the hand-off and the scan, because both of them read the pending
        // commands.
        m_pEntity.ResetInputCommand();
    }

    public override void UpdateInputCommand( CInputCommand cmd )
    {
        // Each case reads its fields in the exact order they were written; reading one field too
        // many or too few shifts every later value.
        switch ( cmd.OpCode )
        {
            case MOBA.EInputCommand.PLAY_SKILL:
                {
                    // Payload: character ID, slot byte, voice ID. The action carries the slot and
                    // then the voice, and the named character receives it.
                    nCharID = cmd.ReadUInt16();
                    MOBA.ESkillSlotType eSlotType = (MOBA.ESkillSlotType)cmd.ReadByte();
                    UInt16 uiVoice = cmd.ReadUInt16();
                    pCharEntity = CEntityManager.Instance.FindEntityByUDID( nCharID );

                    if ( pCharEntity == null )
                    {
                        throw new System.Exception( "[CGameController]. UpdateInputCommand/PLAY_SKILL character entity is null." );
                    }

                    m_pAction = CAction.Create( MOBA.EAction.CHARACTER_INPUT_PLAY_SKILL );
                    m_pAction.Write( (byte)eSlotType );
                    m_pAction.Write( uiVoice );
                    pCharEntity.AddAction( m_pAction );
                }
                break;

            case MOBA.EInputCommand.SELECT_OWNER:
                {
                    nSelectID = cmd.ReadUInt16();
                    // The as-cast leaves m_pCurrentOwner null when the ID is unknown or names an
                    // entity that is not a CCharacter; unlike the other cases, this throws
                    // nothing.
                    m_pCurrentOwner = CEntityManager.Instance.FindEntityByUDID( nSelectID ) as CCharacter;
                }
                break;

            case MOBA.EInputCommand.SELECT_TARGET:
                {
                    nCharID = cmd.ReadUInt16();
                    nTargetID = cmd.ReadUInt16();
                    eTargetType = (MOBA.ETargetType)cmd.ReadByte();
                    pCharEntity = CEntityManager.Instance.FindEntityByUDID( nCharID );
                    pTargetEntity = CEntityManager.Instance.FindEntityByUDID( nTargetID );

                    if ( pCharEntity == null )
                    {
                        throw new System.Exception( "[CGameController]. UpdateInputCommand/SELECT_TARGET character entity is null." );
                    }

                    if ( pTargetEntity == null )
                    {
                        throw new System.Exception( "[CGameController]. UpdateInputCommand/SELECT_TARGET target entity is null." );
                    }

                    // With control active and a zero stack count, the method returns before any
                    // action is queued, so the command has no effect; otherwise the skill command
                    // is recalculated first.
                    if ( IsControlActive() )
                    {
                        if ( IsStackCountZero() )
                        {
                            return;
                        }

                        CalculateCommandSkill();
                    }

                    m_pAction = CAction.Create( MOBA.EAction.CHARACTER_INPUT_SELECT_TARGET );
                    m_pAction.Write( nTargetID );
                    m_pAction.Write( (byte)eTargetType );
                    pCharEntity.AddAction( m_pAction );

                    m_pAction = CAction.Create( MOBA.EAction.CHARACTER_INPUT_MOVE );
                    // The move goes to the node GetClosestNode returns for the target's position
                    // at decode time, not to the target itself.
                    m_vTargetPos = PathFindSystem.Instance.GetClosestNode( pTargetEntity.GetPosition(), true, -1 ).Position;
                    m_pAction.Write( m_vTargetPos.x );
                    m_pAction.Write( m_vTargetPos.y );
                    m_pAction.Write( m_vTargetPos.z );
                    m_pAction.Write( (byte)eTargetType );
                    pCharEntity.AddAction( m_pAction );
                }
                break;

            case MOBA.EInputCommand.SELECT_POINT:
                {
                    nCharID = cmd.ReadUInt16();
                    m_vTargetPos.x = cmd.ReadFloat();
                    m_vTargetPos.y = cmd.ReadFloat();
                    m_vTargetPos.z = cmd.ReadFloat();
                    // Payload: character ID, x, y, z, target type, then a next-target ID read
                    // last. The raw point is snapped to a path node before use.
                    m_eTargetType = (MOBA.ETargetType)cmd.ReadByte();
                    nTargetID = cmd.ReadUInt16();
                    pCharEntity = CEntityManager.Instance.FindEntityByUDID( nCharID );

                    if ( pCharEntity == null )
                    {
                        throw new System.Exception( "[CGameController]. UpdateInputCommand/SELECT_POINT character entity is null." );
                    }

                    if ( IsControlActive() )
                    {
                        if ( IsStackCountZero() )
                        {
                            return;
                        }

                        CalculateCommandSkill();
                    }

                    m_pAction = CAction.Create( MOBA.EAction.CHARACTER_INPUT_MOVE );
                    m_vTargetPos = PathFindSystem.Instance.GetClosestNode( m_vTargetPos, true, -1 ).Position;
                    m_pAction.Write( m_vTargetPos.x );
                    m_pAction.Write( m_vTargetPos.y );
                    m_pAction.Write( m_vTargetPos.z );
                    m_pAction.Write( (byte)m_eTargetType );
                    pCharEntity.AddAction( m_pAction );

                    // Queued after the move, so the character's action list holds the move first
                    // and the next-target selection second.
                    m_pAction = CAction.Create( MOBA.EAction.CHARACTER_INPUT_SELECT_NEXT_TARGET );
                    m_pAction.Write( nTargetID );
                    pCharEntity.AddAction( m_pAction );
                }
                break;

            default:
                {
                    // Any opcode without a case above throws, with the opcode named in the
                    // message.
                    throw new UnityEngine.UnityException( "[CGameController]. Case " + cmd.OpCode + " not set." );
                }
        }
    }
}
