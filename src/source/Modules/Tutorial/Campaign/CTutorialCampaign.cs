/// <summary>
/// The in-battle tutorial of one campaign node (CTutorialCampaign20001, 20002, 20003), made by
/// CTutorialManager.GetTutorialCampaign. CCampaignMode asks it every 0.25 s while playing; when a check
/// returns true the tutorial has started a step and the match waits in EMatchPlaying.Tutorial until the
/// expected action is done.
/// The nodes declare these checks as plain public methods (no override), so the base is an interface:
/// the campaign mode then reaches each node's own checks.
/// </summary>
public interface CTutorialCampaign
{
	/// <summary>
	/// Show the ultimate when a hero's fury is full; true when the match must wait for the player
	/// </summary>
	bool CheckUltimate();

	/// <summary>
	/// Show a swipe to move a hero; true when the match must wait for the player
	/// </summary>
	bool CheckMove();

	/// <summary>
	/// Show a swipe to attack a target; true when the match must wait for the player
	/// </summary>
	bool CheckTarget();
}
