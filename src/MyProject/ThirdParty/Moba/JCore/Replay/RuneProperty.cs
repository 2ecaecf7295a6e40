/*
 * Unity component that only stores a buff string and a character type on a GameObject.
 */
using UnityEngine;

public class RuneProperty : MonoBehaviour
{
    public string buff;
    public CharacterType CharacterType;
}
