// Stands in for the Google Analytics plugin for Unity: HitBuilder, the base of the hit builders (custom dimensions and metrics).
using System.Collections.Generic;

/// <summary>
/// The part every hit shares: custom dimensions and custom metrics by their index (1 to 200 in Google Analytics).
/// Each setter returns the builder itself, so that calls chain: new EventHitBuilder().SetEventCategory(..).SetCustomDimension(3, ..).
/// </summary>
public abstract class HitBuilder<T>
{
	private Dictionary<int, string> customDimensions = new Dictionary<int, string>();
	private Dictionary<int, string> customMetrics = new Dictionary<int, string>();

	public abstract T GetThis();

	/// <summary>Sets the value of a custom dimension; setting the same index again replaces it.</summary>
	public T SetCustomDimension(int dimensionNumber, string value)
	{
		customDimensions[dimensionNumber] = value;
		return GetThis();
	}

	public Dictionary<int, string> GetCustomDimensions()
	{
		return customDimensions;
	}

	/// <summary>Sets the value of a custom metric; setting the same index again replaces it.</summary>
	public T SetCustomMetric(int metricNumber, string value)
	{
		customMetrics[metricNumber] = value;
		return GetThis();
	}

	public Dictionary<int, string> GetCustomMetrics()
	{
		return customMetrics;
	}
}
