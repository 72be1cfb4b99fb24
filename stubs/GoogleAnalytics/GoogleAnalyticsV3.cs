// Stand-in for the Google Analytics V3 Unity plugin (global namespace): every report is written to the log.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string bundleVersion;
	public string userIdOverride;

	public void LogScreen(string title)
	{
		Report("screen " + title);
	}

	public void LogEvent(EventHitBuilder builder)
	{
		Report(builder.ToString());
	}

	public void LogTiming(TimingHitBuilder builder)
	{
		Report(builder.ToString());
	}

	public void LogException(ExceptionHitBuilder builder)
	{
		Report(builder.ToString());
	}

	public void SetUserIDOverride(string userId)
	{
		userIdOverride = userId;
	}

	/// <summary>
	/// The Google Analytics plugin sends hits to Analytics; this stub only logs each one, sending
	/// nothing.
	/// </summary>
	void Report(string hit)
	{
		Debug.Log("GA hit (v" + bundleVersion + ", user " + userIdOverride + "): " + hit);
	}
}

public class EventHitBuilder
{
	string category, action, label;
	long value;

	public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
	public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
	public EventHitBuilder SetEventLabel(string eventLabel) { label = eventLabel; return this; }
	public EventHitBuilder SetEventValue(long eventValue) { value = eventValue; return this; }

	public override string ToString()
	{
		return "event " + category + "/" + action + "/" + label + "/" + value;
	}
}

public class TimingHitBuilder
{
	string category, name, label;
	long interval;

	public TimingHitBuilder SetTimingCategory(string timingCategory) { category = timingCategory; return this; }
	public TimingHitBuilder SetTimingInterval(long timingInterval) { interval = timingInterval; return this; }
	public TimingHitBuilder SetTimingName(string timingName) { name = timingName; return this; }
	public TimingHitBuilder SetTimingLabel(string timingLabel) { label = timingLabel; return this; }

	public override string ToString()
	{
		return "timing " + category + "/" + name + "/" + label + " " + interval + " ms";
	}
}

public class ExceptionHitBuilder
{
	string description;
	bool fatal;

	public ExceptionHitBuilder SetExceptionDescription(string exceptionDescription) { description = exceptionDescription; return this; }
	public ExceptionHitBuilder SetFatal(bool isFatal) { fatal = isFatal; return this; }

	public override string ToString()
	{
		return (fatal ? "fatal " : "") + "exception " + description;
	}
}
