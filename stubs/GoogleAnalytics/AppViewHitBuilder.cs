// Stands in for the Google Analytics plugin for Unity: AppViewHitBuilder, the builder of a screen view hit.
using UnityEngine;

/// <summary>A screen view: the screen name is required.</summary>
public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
	private string screenName = string.Empty;

	public string GetScreenName()
	{
		return screenName;
	}

	public AppViewHitBuilder SetScreenName(string screenName)
	{
		if(screenName != null)
		{
			this.screenName = screenName;
		}
		return this;
	}

	public override AppViewHitBuilder GetThis()
	{
		return this;
	}

	/// <summary>The builder if it can be sent, or null (with an error in the log) when the screen name is missing.</summary>
	public AppViewHitBuilder Validate()
	{
		if(string.IsNullOrEmpty(screenName))
		{
			Debug.LogError("No screen name provided - App View hit cannot be sent");
			return null;
		}
		return this;
	}
}
