/*
 * Links a Unity object to a rune entity; SetEntity stores null unless the given entity is a CRune.
 */
using UnityEngine;

public class CRuneController : MonoBehaviour, JUnityControllerInterface
{
    private CRune m_pEntity;

    public byte m_nCurEffectIndex = 255;
    private GameObject m_particle;

    public CEntity GetEntity()
    {
        return m_pEntity;
    }

    public void SetEntity( CEntity value )
    {
        m_pEntity = value as CRune;
    }

    public void PickupRune( CEntity winner )
    {
    }

    public void ChangeEffect()
    {
    }
}
