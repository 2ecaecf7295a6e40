// Stands in for the Google Analytics plugin for Unity: EventHitBuilder, the builder of an event hit.
using UnityEngine;

/// <summary>
/// An event: category and action are required, label is optional (empty when not set), value is optional
/// (-1 when not set, the value CAnalyticReportHandler takes for "no value" when it saves and reloads hits).
/// </summary>
public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	private string eventCategory = string.Empty;
	private string eventAction = string.Empty;
	private string eventLabel = string.Empty;
	private long eventValue = -1;

	public string GetEventCategory()
	{
		return eventCategory;
	}

	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		if(eventCategory != null)
		{
			this.eventCategory = eventCategory;
		}
		return this;
	}

	public string GetEventAction()
	{
		return eventAction;
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		if(eventAction != null)
		{
			this.eventAction = eventAction;
		}
		return this;
	}

	public string GetEventLabel()
	{
		return eventLabel;
	}

	public EventHitBuilder SetEventLabel(string eventLabel)
	{
		if(eventLabel != null)
		{
			this.eventLabel = eventLabel;
		}
		return this;
	}

	public long GetEventValue()
	{
		return eventValue;
	}

	public EventHitBuilder SetEventValue(long eventValue)
	{
		this.eventValue = eventValue;
		return this;
	}

	public override EventHitBuilder GetThis()
	{
		return this;
	}

	/// <summary>The builder if it can be sent, or null (with an error in the log) when category or action is missing.</summary>
	public EventHitBuilder Validate()
	{
		if(string.IsNullOrEmpty(eventCategory))
		{
			Debug.LogError("No event category provided - Event hit cannot be sent");
			return null;
		}
		if(string.IsNullOrEmpty(eventAction))
		{
			Debug.LogError("No event action provided - Event hit cannot be sent");
			return null;
		}
		return this;
	}
}
