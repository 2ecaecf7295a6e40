// Stands in for the Google Analytics plugin for Unity: GoogleAnalyticsHit, one hit as the stand-in keeps it instead of sending it.
using System.Collections.Generic;
using System.Text;

/// <summary>
/// One hit that GoogleAnalyticsV3 was asked to send: its type ("event", "screenview", "exception", "timing"),
/// the tracking code it was meant for, its fields by name (EventCategory, EventAction, EventLabel, EventValue,
/// ScreenName, ExceptionDescription, IsFatal, TimingCategory, TimingInterval, TimingName, TimingLabel; only the
/// ones set), its custom dimensions and metrics, the session control it carried ("start", "end" or null) and
/// whether DispatchHits has gone over it.
/// </summary>
public class GoogleAnalyticsHit
{
	private int index;
	private string hitType;
	private string trackingCode;
	private string sessionControl;
	private Dictionary<string, string> fields = new Dictionary<string, string>();
	private Dictionary<int, string> customDimensions;
	private Dictionary<int, string> customMetrics;
	private bool dispatched = false;

	public GoogleAnalyticsHit(int index, string hitType, string trackingCode, string sessionControl, Dictionary<int, string> customDimensions, Dictionary<int, string> customMetrics)
	{
		this.index = index;
		this.hitType = hitType;
		this.trackingCode = trackingCode;
		this.sessionControl = sessionControl;
		this.customDimensions = new Dictionary<int, string>(customDimensions);
		this.customMetrics = new Dictionary<int, string>(customMetrics);
	}

	/// <summary>Its place among the hits of the tracker, from 1.</summary>
	public int Index
	{
		get { return index; }
	}

	public string HitType
	{
		get { return hitType; }
	}

	public string TrackingCode
	{
		get { return trackingCode; }
	}

	public string SessionControl
	{
		get { return sessionControl; }
	}

	public Dictionary<string, string> Fields
	{
		get { return fields; }
	}

	public Dictionary<int, string> CustomDimensions
	{
		get { return customDimensions; }
	}

	public Dictionary<int, string> CustomMetrics
	{
		get { return customMetrics; }
	}

	public bool Dispatched
	{
		get { return dispatched; }
		set { dispatched = value; }
	}

	/// <summary>One line: "#3 event EventCategory=Account, EventAction=Daily login, cd3=001, cm4=50".</summary>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append('#').Append(index).Append(' ').Append(hitType);
		if(!string.IsNullOrEmpty(trackingCode))
		{
			sb.Append(" [").Append(trackingCode).Append(']');
		}
		if(sessionControl != null)
		{
			sb.Append(" (session ").Append(sessionControl).Append(')');
		}

		string separator = " ";
		foreach(KeyValuePair<string, string> entry in fields)
		{
			sb.Append(separator).Append(entry.Key).Append('=').Append(entry.Value);
			separator = ", ";
		}
		foreach(KeyValuePair<int, string> entry in customDimensions)
		{
			sb.Append(separator).Append("cd").Append(entry.Key).Append('=').Append(entry.Value);
			separator = ", ";
		}
		foreach(KeyValuePair<int, string> entry in customMetrics)
		{
			sb.Append(separator).Append("cm").Append(entry.Key).Append('=').Append(entry.Value);
			separator = ", ";
		}
		return sb.ToString();
	}
}
