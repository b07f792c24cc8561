// Stand-in for Google Analytics for Unity: the GoogleAnalyticsV3 tracker and its hit builders (plug-in API).
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public static GoogleAnalyticsV3 instance;
	// Stand-in only: every hit sent, in order, as its builder, for the host to read.
	public readonly List<object> hits = new List<object>();

	// The tracker outlives scene loads, as the plug-in's does.
	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		if (ReferenceEquals(instance, this))
		{
			instance = null;
		}
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		LogEvent(new EventHitBuilder().SetEventCategory(eventCategory).SetEventAction(eventAction).SetEventLabel(eventLabel).SetEventValue(value));
	}

	public void LogEvent(EventHitBuilder builder) { Send(builder, builder.Valid); }

	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
	{
		LogTransaction(new TransactionHitBuilder().SetTransactionID(transID).SetAffiliation(affiliation).SetRevenue(revenue).SetTax(tax).SetShipping(shipping));
	}

	public void LogTransaction(TransactionHitBuilder builder) { Send(builder, builder.Valid); }

	public void LogItem(ItemHitBuilder builder) { Send(builder, builder.Valid); }

	// Like the plug-in, a hit that lacks its required fields is not sent.
	private void Send(object hit, bool valid)
	{
		if (valid)
		{
			hits.Add(hit);
		}
	}
}

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
	public readonly Dictionary<int, string> customMetrics = new Dictionary<int, string>();

	public T SetCustomMetric(int metricNumber, string value)
	{
		customMetrics[metricNumber] = value;
		return (T)this;
	}
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	public string EventCategory { get; private set; }
	public string EventAction { get; private set; }

	internal bool Valid { get { return !string.IsNullOrEmpty(EventCategory) && !string.IsNullOrEmpty(EventAction); } }

	public EventHitBuilder SetEventCategory(string eventCategory) { EventCategory = eventCategory; return this; }
	public EventHitBuilder SetEventAction(string eventAction) { EventAction = eventAction; return this; }
	/// <summary>
	/// The label is dropped here, and so is the value in SetEventValue. The plug-in's builder keeps
	/// both and sends them with the hit.
	/// </summary>
	public EventHitBuilder SetEventLabel(string eventLabel) { return this; }
	public EventHitBuilder SetEventValue(long eventValue) { return this; }
}

public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder>
{
	public string TransactionID { get; private set; }
	public string Affiliation { get; private set; }

	internal bool Valid { get { return !string.IsNullOrEmpty(TransactionID) && !string.IsNullOrEmpty(Affiliation); } }

	public TransactionHitBuilder SetTransactionID(string transactionID) { TransactionID = transactionID; return this; }
	public TransactionHitBuilder SetAffiliation(string affiliation) { Affiliation = affiliation; return this; }
	/// <summary>
	/// Revenue, tax and shipping are ignored here. Item price and quantity are ignored the same
	/// way, while the plug-in sends them with the hit.
	/// </summary>
	public TransactionHitBuilder SetRevenue(double revenue) { return this; }
	public TransactionHitBuilder SetTax(double tax) { return this; }
	public TransactionHitBuilder SetShipping(double shipping) { return this; }
}

public class ItemHitBuilder : HitBuilder<ItemHitBuilder>
{
	public string TransactionID { get; private set; }
	public string Name { get; private set; }
	public string SKU { get; private set; }

	internal bool Valid { get { return !string.IsNullOrEmpty(TransactionID) && !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(SKU); } }

	public ItemHitBuilder SetTransactionID(string transactionID) { TransactionID = transactionID; return this; }
	public ItemHitBuilder SetName(string name) { Name = name; return this; }
	public ItemHitBuilder SetSKU(string sku) { SKU = sku; return this; }
	public ItemHitBuilder SetPrice(double price) { return this; }
	public ItemHitBuilder SetQuantity(long quantity) { return this; }
}
