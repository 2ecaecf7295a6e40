namespace MOBA
{
	/// <summary>
	/// Contains UI Animation's int-value
	/// If you add something here, make sure update the Animator too
	/// </summary>
	public enum EAnimUIState : sbyte
	{
		/// <summary>
		/// Explicit ints that the UI Animator compares against.
		/// </summary>
		ItemEquipPanel_SlideLeft = 0,
		ItemEquipPanel_SlideLeftToCenter = 1,
		ItemEquipPanel_SlideOut = 2
	}
}
