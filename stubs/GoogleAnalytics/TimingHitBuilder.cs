// Stands in for the Google Analytics plugin for Unity: TimingHitBuilder, the builder of a user timing hit.
using UnityEngine;

/// <summary>A user timing: category, name and interval (milliseconds) are required, label is optional.</summary>
public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
	private string timingCategory = string.Empty;
	private long timingInterval;
	private string timingName = string.Empty;
	private string timingLabel = string.Empty;

	public string GetTimingCategory()
	{
		return timingCategory;
	}

	public TimingHitBuilder SetTimingCategory(string timingCategory)
	{
		if(timingCategory != null)
		{
			this.timingCategory = timingCategory;
		}
		return this;
	}

	public long GetTimingInterval()
	{
		return timingInterval;
	}

	public TimingHitBuilder SetTimingInterval(long timingInterval)
	{
		this.timingInterval = timingInterval;
		return this;
	}

	public string GetTimingName()
	{
		return timingName;
	}

	public TimingHitBuilder SetTimingName(string timingName)
	{
		if(timingName != null)
		{
			this.timingName = timingName;
		}
		return this;
	}

	public string GetTimingLabel()
	{
		return timingLabel;
	}

	public TimingHitBuilder SetTimingLabel(string timingLabel)
	{
		if(timingLabel != null)
		{
			this.timingLabel = timingLabel;
		}
		return this;
	}

	public override TimingHitBuilder GetThis()
	{
		return this;
	}

	/// <summary>The builder if it can be sent, or null (with an error in the log) when category or name is missing.</summary>
	public TimingHitBuilder Validate()
	{
		if(string.IsNullOrEmpty(timingCategory))
		{
			Debug.LogError("No timing category provided - Timing hit cannot be sent");
			return null;
		}
		if(string.IsNullOrEmpty(timingName))
		{
			Debug.LogError("No timing name provided - Timing hit cannot be sent");
			return null;
		}
		return this;
	}
}
