using System.Collections.Generic;

/// <summary>
/// The line renderers an entity uses (Configs/PreloadLineRenderers/preload_linerenderer_[ID]), read once and
/// kept: the login preloads the shared list ("0") so that the first battle does not parse it.
/// </summary>
public static class CLineRendererUtility
{
	#region Data Member
	private static Dictionary<string, List<CPoolerManager.PreloadItem>> s_dicEntityLineRenderer = new Dictionary<string, List<CPoolerManager.PreloadItem>>();
	#endregion

	#region Public Methods
	public static List<CPoolerManager.PreloadItem> GetEntityLineRenderer(string entityID)
	{
		List<CPoolerManager.PreloadItem> lineRenderers;
		if (!s_dicEntityLineRenderer.TryGetValue(entityID, out lineRenderers))
		{
			lineRenderers = CDataManager.Instance.GetPreloadLineRenderer(entityID);
			s_dicEntityLineRenderer[entityID] = lineRenderers;
		}
		return lineRenderers;
	}
	#endregion
}
