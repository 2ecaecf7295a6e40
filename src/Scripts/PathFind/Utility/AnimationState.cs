namespace MOBA
{
	/// <summary>
	/// Contains Character's Animator's int-value
	/// If you add something here, make sure update the Animator too
	/// </summary>
	public enum EAnimState : sbyte
	{
		/// <summary>
		/// Values are not in declaration order. Match the Animator's ints, not this order.
		/// </summary>
		Idle = 0,
		Run = 1,
		NormalAttack_1 = 2,
		NormalAttack_2 = 9,
		ComboAttack = 3,
		Stun = 4,
		Sleep = 6,
		Swirl = 5,
        Freeze = 7,
        Tie = 8,
        ActiveSkill = 10,
        PassiveSkill_1 = 11,
        PassiveSkill_2 = 12,
        PassiveSkill_3 = 13,
        PassiveSkill_4 = 14,
		Win = 21,
		Lose = 23,
		Relax = 25,
		Special = 99,
		/// <summary>
		/// Implicit values continue after 99: _AirDrag is 100, up to Throw at 107.
		/// </summary>
		_AirDrag, _AirDragStart, _AirDragWall, _AirDragEnd, Initial, PickedUp, SuperAttack, Throw,
		/// <summary>
		/// -1 fits because the type is sbyte. Values must stay within -128 to 127.
		/// </summary>
		Die = -1
	}
}
