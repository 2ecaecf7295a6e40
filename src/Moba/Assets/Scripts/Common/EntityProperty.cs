/*
 * Unity component that only holds plain serialized data describing one character entity on a
 * GameObject and has no behavior of its own.
 */
using UnityEngine;

public class EntityProperty : MonoBehaviour {
    public int CharacterIndex;
    public string CharacterID;
    public CharacterType CharacterType;
    public float EnteredTime;
    public string Skin;
    public int RecallHP;
    public string RecallIndexes;
    public int Level;
    public string SkillLV;
    public int Grade;
    public int Star;
    public string Scale;
}
