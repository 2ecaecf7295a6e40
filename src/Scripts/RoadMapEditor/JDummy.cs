/*
 * Byte identifiers for attachment points inside a character.
 */
using UnityEngine;

/// <summary>
///  Use for detect position inside character
/// </summary>
public enum EDummyType : byte
{
	/// <summary>
	/// Root uses 255, the largest byte value, which keeps it apart from the body points counted up
	/// from 0.
	/// </summary>
	Root = 255,
	Pelvis = 0,
	ProjectileInput = 1,
	ProjectileOutput = 2,
	AboveParticle = 3,
	BelowParticle = 4,
	HealthBar = 5,
	Hearth = 6,
	StraightBegin = 7,
	StraightEnd = 8,
	/// <summary>
	/// Effect points start at 100.
	/// </summary>
	Effect_1 = 100,
	Effect_2 = 101,
	Effect_3 = 102,
	Effect_4 = 103,
	Effect_5 = 104,
	Effect_6 = 105,
	Effect_7 = 106,
	Effect_8 = 107,
	Effect_9 = 108,
	Effect_10 = 109,
	Effect_11 = 111,
	Effect_12 = 112,
	Effect_13 = 113,
	Effect_14 = 114,
	Effect_15 = 115,
	Effect_16 = 116,
	Effect_17 = 117,
	Effect_18 = 118,
	Effect_19 = 119,
	Effect_20 = 120,
}
