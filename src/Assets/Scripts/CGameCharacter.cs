/*
 * Thin CEntity subclass that passes every constructor argument to the base and adds nothing.
 */
using System;
using UnityEngine;
using MOBA;

public class CGameCharacter : CEntity
{
    public CGameCharacter(EEntityType type, String name, GameObject gameObject, Boolean isController, Boolean isServer, Boolean isRemote)
        : base(type, name, gameObject, isController, isServer, isRemote)
    {
 
    }
}
