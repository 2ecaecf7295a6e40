/// <summary>
/// A loading overlay that finds or creates the Loading panel and shows it on enter. It has no
/// animation or per-frame work: OnVisible and OnInvisible return true at once. Other code closes it
/// by calling HidePopup, which sets State to OnExit.
/// </summary>
public class CLoadingPopup : CUGUIBase
{
	public CLoadingPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{

	}

	public override void OnInit()
	{
		base.OnInit();
		this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "Loading");
		if (this.ParentPanel == null)
		{
			this.OnCreate("Loading");
			this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "Loading");
		}
	}

	public override void OnEnter()
	{
		this.ParentPanel.SetActive(true);
	}

	public override bool OnVisible()
	{
		return true;
	}

	public override void OnUpdateUGUI(float deltaTime)
	{
	}

	public override void OnExit()
	{
	}

	public override bool OnInvisible()
	{
		return true;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void HidePopup()
	{
		this.State = CUGUIManager.UGUIState.OnExit;
	}
}
