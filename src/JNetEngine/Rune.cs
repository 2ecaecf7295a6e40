/*
 * Rune entity type that adds nothing to CEntity and passes every constructor argument to it.
 */
using UnityEngine;

using JNetworkLayer;

using MOBA;

public class CRune : CEntity
{
    #region Constructor
    public CRune( EEntityType type, string name, GameObject gameObject, bool isController, bool isServer, bool isRemote )
        : base( type, name, gameObject, isController, isServer, isRemote )
    {
    }
    #endregion
}
