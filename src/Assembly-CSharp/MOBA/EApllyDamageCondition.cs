/*
 * Byte-sized bit flags combined with OR; Critical and PierceResistance reuse existing bits, and
 * IgnoreMissCheck adds bit five.
 */
namespace MOBA {
	public enum EApllyDamageCondition : byte {
		None             = 0,
		isCritical       = 1 << 0,
		isAccuracy       = 1 << 1,
		isEvasion        = 1 << 2,
		isPierceResistance = 1 << 3,
		isPierceShield   = 1 << 4,
		Critical = isCritical, PierceResistance = isPierceResistance, IgnoreMissCheck = 1 << 5,
	}
}
