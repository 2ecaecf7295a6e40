// Stands in for the Google Analytics plugin for Unity: GoogleAnalyticsV3, the tracker component; it keeps and prints each hit, it sends nothing.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The tracker, a component of the scene's "GAInit" object. The game sets the tracking codes, then calls
/// StartAwake (the plugin's Awake, delayed until the codes are known). Every Log* call that passes the
/// builder's checks becomes a GoogleAnalyticsHit in Hits and one line in the log; nothing goes to the
/// network. StartSession/StopSession mark the next hit as starting/ending a session; DispatchHits marks
/// the hits kept so far as dispatched.
/// </summary>
public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;

	private bool initialized = false;
	private string trackingCode;
	private string sessionControl;
	private List<GoogleAnalyticsHit> hits = new List<GoogleAnalyticsHit>();

	/// <summary>Every hit this tracker was sent, oldest first.</summary>
	public List<GoogleAnalyticsHit> Hits
	{
		get { return hits; }
	}

	public void StartAwake()
	{
		InitializeTracker();
	}

	private void InitializeTracker()
	{
		if(initialized)
		{
			return;
		}

		DontDestroyOnLoad(gameObject);
		switch(Application.platform)
		{
			case RuntimePlatform.Android:
				trackingCode = androidTrackingCode;
				break;
			case RuntimePlatform.IPhonePlayer:
				trackingCode = IOSTrackingCode;
				break;
			default:
				trackingCode = otherTrackingCode;
				break;
		}

		if(string.IsNullOrEmpty(trackingCode))
		{
			Debug.LogWarning("[GoogleAnalyticsV3] No tracking code set for this platform - hits are kept here, not sent");
		}
		else
		{
			Debug.Log("[GoogleAnalyticsV3] Tracker " + trackingCode + " started - hits are kept here, not sent");
		}
		initialized = true;
	}

	public void StartSession()
	{
		InitializeTracker();
		sessionControl = "start";
		Debug.Log("[GoogleAnalyticsV3] The next hit starts a session");
	}

	public void StopSession()
	{
		InitializeTracker();
		sessionControl = "end";
		Debug.Log("[GoogleAnalyticsV3] The next hit ends the session");
	}

	public void DispatchHits()
	{
		InitializeTracker();
		int count = 0;
		for(int i = 0; i < hits.Count; i++)
		{
			if(!hits[i].Dispatched)
			{
				hits[i].Dispatched = true;
				count++;
			}
		}
		Debug.Log("[GoogleAnalyticsV3] Dispatched " + count + " hit(s)");
	}

	public void LogScreen(string title)
	{
		LogScreen(new AppViewHitBuilder().SetScreenName(title));
	}

	public void LogScreen(AppViewHitBuilder builder)
	{
		InitializeTracker();
		if(builder.Validate() == null)
		{
			return;
		}

		GoogleAnalyticsHit hit = CreateHit("screenview", builder);
		hit.Fields.Add("ScreenName", builder.GetScreenName());
		Keep(hit);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		LogEvent(new EventHitBuilder().SetEventCategory(eventCategory).SetEventAction(eventAction).SetEventLabel(eventLabel).SetEventValue(value));
	}

	public void LogEvent(EventHitBuilder builder)
	{
		InitializeTracker();
		if(builder.Validate() == null)
		{
			return;
		}

		GoogleAnalyticsHit hit = CreateHit("event", builder);
		hit.Fields.Add("EventCategory", builder.GetEventCategory());
		hit.Fields.Add("EventAction", builder.GetEventAction());
		if(builder.GetEventLabel() != string.Empty)
		{
			hit.Fields.Add("EventLabel", builder.GetEventLabel());
		}
		if(builder.GetEventValue() != -1)
		{
			hit.Fields.Add("EventValue", builder.GetEventValue().ToString(CultureInfo.InvariantCulture));
		}
		Keep(hit);
	}

	public void LogException(string exceptionDescription, bool isFatal)
	{
		LogException(new ExceptionHitBuilder().SetExceptionDescription(exceptionDescription).SetFatal(isFatal));
	}

	public void LogException(ExceptionHitBuilder builder)
	{
		InitializeTracker();

		GoogleAnalyticsHit hit = CreateHit("exception", builder);
		if(builder.GetExceptionDescription() != string.Empty)
		{
			hit.Fields.Add("ExceptionDescription", builder.GetExceptionDescription());
		}
		hit.Fields.Add("IsFatal", builder.IsFatal() ? "1" : "0");
		Keep(hit);
	}

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		LogTiming(new TimingHitBuilder().SetTimingCategory(timingCategory).SetTimingInterval(timingInterval).SetTimingName(timingName).SetTimingLabel(timingLabel));
	}

	public void LogTiming(TimingHitBuilder builder)
	{
		InitializeTracker();
		if(builder.Validate() == null)
		{
			return;
		}

		GoogleAnalyticsHit hit = CreateHit("timing", builder);
		hit.Fields.Add("TimingCategory", builder.GetTimingCategory());
		hit.Fields.Add("TimingInterval", builder.GetTimingInterval().ToString(CultureInfo.InvariantCulture));
		hit.Fields.Add("TimingName", builder.GetTimingName());
		if(builder.GetTimingLabel() != string.Empty)
		{
			hit.Fields.Add("TimingLabel", builder.GetTimingLabel());
		}
		Keep(hit);
	}

	/// <summary>A new hit with the builder's custom dimensions and metrics; it takes the pending session control.</summary>
	private GoogleAnalyticsHit CreateHit<T>(string hitType, HitBuilder<T> builder)
	{
		GoogleAnalyticsHit hit = new GoogleAnalyticsHit(hits.Count + 1, hitType, trackingCode, sessionControl, builder.GetCustomDimensions(), builder.GetCustomMetrics());
		sessionControl = null;
		return hit;
	}

	private void Keep(GoogleAnalyticsHit hit)
	{
		hits.Add(hit);
		Debug.Log("[GoogleAnalyticsV3] Hit " + hit.ToString());
	}
}
