/*
 * Queues game analytics reports, sends them on a fixed timer, and keeps any unsent ones on disk
 * across app pauses and restarts. A manager singleton owns two parallel lists: report actions and
 * the report data each action takes. Every timer tick, LateUpdate sends the newest queued pair and
 * the newest hit reloaded from disk. When the app pauses, every pending report is turned into a
 * flat dictionary, serialized to JSON, compressed, base64 encoded and written to a file. Start
 * reads that file back once, deletes it, and rebuilds each entry as an event hit for later
 * sending.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Ionic.Zlib;

using JCore;
using JCore.MiniJSON;

/// <summary>
/// Runs as a persistent scene object. Awake must run before Start, because Start's load step
/// appends to the hit list that Awake creates.
/// </summary>
public class CAnalyticReportHandler : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake. Later instances leave it unchanged but still initialize
	/// their own fields and run their own update loop.
	/// </summary>
	public static CAnalyticReportHandler Instance = null;
	
	/// <summary>
	/// Countdown that paces sending. LateUpdate restarts it after each expiry, so it fires every
	/// m_ExecutionInterval seconds of accumulated frame time.
	/// </summary>
	private JTimer mTimer;
	/// <summary>
	/// Assigned from the manager's list before each use, so it points at that same list object. The
	/// add and remove calls below therefore change the manager's queue directly.
	/// </summary>
	private List<Action<CAnalyticReportData>> m_AnalyticReportActionList;
	/// <summary>
	/// Paired index by index with m_AnalyticReportActionList. Entry i is the argument for action i,
	/// so both lists must always grow and shrink together.
	/// </summary>
	private List<CAnalyticReportData> m_AnalyticReportDataList;
	/// <summary>
	/// Hits rebuilt from the saved file. They are sent one per tick, newest first, and written back
	/// to the file on pause if they are still unsent.
	/// </summary>
	private List<EventHitBuilder> m_EventHitBuilderList;
	/// <summary>
	/// Seconds between send ticks. Each tick sends at most one queued report and one reloaded hit,
	/// so a backlog of 10 reports takes about 50 seconds to drain.
	/// </summary>
	private float m_ExecutionInterval = 5.0f;
	/// <summary>
	/// Stored directly under Application.persistentDataPath. The save, load and delete steps all
	/// build the same path from this name.
	/// </summary>
	private string mFileName = "GAData.txt";
	

	
	
	
	
	
	
	#region SAVE DATA....
	/// <summary>
	/// Snapshots everything still unsent into the offline file. It reads the queues but never
	/// removes from them, so the in-memory items are still sent on later ticks.
	/// </summary>
	void SaveAllRemainingAnalyticReport()
	{
		List<object> analyticReportDataDicList = new List<object>();
		string remainingAnalyticReport = string.Empty;

		// Refreshed here because the manager may have replaced or filled its lists since the last
		// tick.
		m_AnalyticReportActionList = CAnalyticReportManager.Instance.AnalyticReportActionList;
		m_AnalyticReportDataList = CAnalyticReportManager.Instance.AnalyticReportDataList;
		// The two lists are only used as matching pairs. If either is missing or their counts
		// differ, nothing is saved, and the file from the previous save stays as it was.
		if(m_AnalyticReportActionList == null || m_AnalyticReportDataList == null || m_AnalyticReportActionList.Count != m_AnalyticReportDataList.Count) return;
		
		
		if(m_AnalyticReportDataList.Count > 0)
		{
			for(int i = 0; i < m_AnalyticReportDataList.Count; i++)
			{
				CAnalyticReportData analyticReportData = m_AnalyticReportDataList[i];
				Dictionary<string, object> analyticReportDataDic = SaveData(analyticReportData);
				if(analyticReportDataDic != null)
				{
					analyticReportDataDicList.Add(analyticReportDataDic);
				}
			}
		}
		
		
		// Reloaded hits that have not been sent yet are also written out, so a pause before they
		// drain does not lose them.
		if(m_EventHitBuilderList.Count > 0)
		{
			for(int i = 0; i < m_EventHitBuilderList.Count; i++)
			{
				Dictionary<string, object> analyticReportDataDic = SaveData(m_EventHitBuilderList[i]);
				if(analyticReportDataDic != null)
				{
					analyticReportDataDicList.Add(analyticReportDataDic);
				}
			}
		}

		// An empty snapshot removes the file, so the next Start does not resend reports that have
		// already gone out. File.Delete does not throw when the file is absent.
		if(analyticReportDataDicList.Count > 0)
		{
			WriteData(analyticReportDataDicList);
		}
		else
		{
			File.Delete(Application.persistentDataPath + "/" + mFileName);
		}
	}
	
	
	
	/// <summary>
	/// Flattens a hit into the same key layout that ParseAnalyticsReportData reads. Absent fields
	/// are left out rather than written empty.
	/// </summary>
	private Dictionary<string, object> SaveData(EventHitBuilder eventHitBuilder)
	{
		string EventCategory = eventHitBuilder.GetEventCategory();
		string EventAction = eventHitBuilder.GetEventAction();
		string EventLabel = eventHitBuilder.GetEventLabel();
		long EventValue =  eventHitBuilder.GetEventValue();
		
		// The builder hands back its custom dimension and metric maps, keyed by slot number.
		Dictionary<int, string> CustomDimensionDic = eventHitBuilder.GetCustomDimensions();
		Dictionary<int, string> CustomMetricDic = eventHitBuilder.GetCustomMetrics();
		
		Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
		// An empty string is treated as "not set". Leaving the key out keeps a round trip stable,
		// because the parser defaults a missing key back to empty.
		if(!EventCategory.Equals(string.Empty) && !EventCategory.Equals(string.Empty)) analyticReportDataDic.Add("EventCategory", EventCategory);
		if(!EventAction.Equals(string.Empty) && !EventAction.Equals(string.Empty)) analyticReportDataDic.Add("EventAction", EventAction);
		if(!EventLabel.Equals(string.Empty) && !EventLabel.Equals(string.Empty)) analyticReportDataDic.Add("EventLabel", EventLabel);
		// -1 is the "no value" sentinel shared with CreateEventHitBuilder and the parser's
		// default. A hit with value -1 therefore reloads with no value set.
		if(EventValue != -1) analyticReportDataDic.Add("EventValue", EventValue);
		// Empty maps are skipped. The parser then creates empty ones, and CreateEventHitBuilder
		// sets no slots from them.
		if(CustomDimensionDic.Count > 0) analyticReportDataDic.Add("CustomDimension", CustomDimensionDic);
		if(CustomMetricDic.Count > 0) analyticReportDataDic.Add("CustomMetric", CustomMetricDic);
		
		return analyticReportDataDic;	
	}
	
	/// <summary>
	/// Picks a converter by the runtime type of the report. The chain tries each typed converter in
	/// turn and returns the first result that is not null. Each converter tests with "as", so a
	/// subclass would match its base type's converter if that converter comes first. Keep derived
	/// types ahead of their bases when adding entries.
	/// </summary>
	private Dictionary<string, object> SaveData(CAnalyticReportData analyticReportData)
	{
		Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();

		// The initial empty dictionary is overwritten at once. Only the converters' return values
		// matter.
		analyticReportDataDic = SaveGameModeData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCoinInRewardData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCoinInExchangeData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCoinInGetEventData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCoinOutPurchaseSkillPointData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCoinOutPurchaseShopDetailData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCharacterData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCharSoulStonePurchaseData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCharSoulStoneSummonData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCharSoulStoneStarUpData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveProgressionAccountLvUpData(analyticReportData);
		if(analyticReportDataDic != null)
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveProgressionCharLvUpData(analyticReportData);
		if(analyticReportDataDic != null)
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveActionAPMoveData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveActionAPCastFuryData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}

		analyticReportDataDic = SaveProgressionCharPromoteData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveProgressionCharStarUpData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveProgressionSkillLvUpData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveLotteryPurchaseReportData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveProgressionArenaUpgradeData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveEnergyOutUseData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCoinOutCollectDailyData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveAccountDailyLoginData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveAccountPlayTimeData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCrusadeWSRData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		
		analyticReportDataDic = SaveCrusadePurchaseData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}


		analyticReportDataDic = SaveCrusadeCoinOutPurchaseShopDetailData(analyticReportData);
		if(analyticReportDataDic != null )
		{
			return analyticReportDataDic;
		}
		// Report types that match no converter give null. The caller skips them, so they are not
		// saved to the file.
		return null;
	}


	/// <summary>
	/// Writes the list as JSON, then zlib-compresses it and base64-encodes it as text.
	/// LoadAllRemainingAnalyticReport reverses these steps in the opposite order.
	/// </summary>
	private void WriteData(List<object> dataList) 
	{
		// Each dictionary becomes a JSON object. Integer slot keys come out as JSON string keys,
		// which is why the parser turns them back into ints with int.Parse.
		string jsonString = Json.Serialize(dataList);


		string fileData = Application.persistentDataPath + "/" + mFileName;
		StreamWriter sw;
		// Opening with append set to false truncates the file, so each save replaces the previous
		// snapshot instead of adding to it.
		sw = new StreamWriter(fileData, false);
		if (sw == null)
		{
			sw.Close();
			return;
		}

		// Compressing shrinks the repetitive JSON. Base64 lets the bytes be written through a text
		// writer and read back with ReadToEnd.
		byte[] compress = ZlibStream.CompressString(jsonString);
		string Str_Output = Convert.ToBase64String(compress);
		sw.Write(Str_Output);		
		sw.Close();  
	}
	#endregion
	
	
	#region LOAD DATA....
	/// <summary>
	/// Runs once from Start. A missing file only logs a notice and returns, leaving the hit list
	/// empty.
	/// </summary>
	void LoadAllRemainingAnalyticReport()
	{
		string fileData = Application.persistentDataPath + "/" + mFileName;
		if(!File.Exists(fileData))
		{
			JLog.Log(2, "[CAnalyticReportHandler.StoreReportData] - Notification: No offline GA Data \"" + fileData + "\"");
			return;
		}

		StreamReader sr;
		sr  = new StreamReader(fileData);
		string line = sr.ReadToEnd();

		// Any text that is not valid base64 or zlib data throws here, before the file is deleted,
		// so the file stays on disk.
		byte[] compress = Convert.FromBase64String(line);
		string originalString = ZlibStream.UncompressString(compress);
		sr.Close (); 
		// Deleted before parsing so the same entries are not loaded twice. If parsing then throws,
		// those entries are lost from both disk and memory.
		File.Delete(fileData);

		// Decoded entries go to m_EventHitBuilderList and not to the manager's action queue. The
		// typed report objects cannot be rebuilt from the flat form.
		ParseAnalyticsReportData(originalString);
	}
	

	
	
	/// <summary>
	/// Turns the JSON array back into EventHitBuilders. Each entry's fields start at their "unset"
	/// defaults (empty strings and value -1) and are overwritten only by the keys present.
	/// </summary>
	private void ParseAnalyticsReportData(string content)
	{
		// The cast expects the top level to be an array. This happens outside the try, so a bad
		// shape here throws an InvalidCastException and not the staged error below.
		List<object> analyticReportDataDicList = (List<object>)Json.Deserialize(content);
		// Stage marker set before each step. A failure reports the last stage reached, for example
		// 5 when EventValue is not a whole number, or 6 when a dimension key is not an integer.
		int exceptionValue = 0;
		try
		{
			for(int i = 0; i < analyticReportDataDicList.Count; i++)
			{
				exceptionValue = 1;
	            Dictionary<string, object> analyticReportDataDic = (Dictionary<string, object>)analyticReportDataDicList[i];
				string EventCategory = string.Empty;
				string EventAction = string.Empty;
				string EventLabel = string.Empty;
				long EventValue = -1;
				Dictionary<int, string> CustomDimensionDic = new Dictionary<int, string>();
				Dictionary<int, string> CustomMetricDic = new Dictionary<int, string>();
	            
				exceptionValue = 2;
				if(analyticReportDataDic.ContainsKey("EventCategory"))
				{
					EventCategory = analyticReportDataDic["EventCategory"].ToString();
				}				
				
				exceptionValue = 3;
				if(analyticReportDataDic.ContainsKey("EventAction"))
				{
					EventAction = analyticReportDataDic["EventAction"].ToString();
				}				

				exceptionValue = 4;
				if(analyticReportDataDic.ContainsKey("EventLabel"))
				{
					EventLabel = analyticReportDataDic["EventLabel"].ToString();
				}				
				

				exceptionValue = 5;
				if(analyticReportDataDic.ContainsKey("EventValue"))
				{
					// Going through ToString turns whatever numeric type the deserializer produced
					// into a long. A fractional value fails to parse and reports stage 5.
					EventValue = long.Parse(analyticReportDataDic["EventValue"].ToString());
				}
				
				exceptionValue = 6;
				if(analyticReportDataDic.ContainsKey("CustomDimension"))
				{
					Dictionary<string, object> customDimensionInfoDic = (Dictionary<string, object>)analyticReportDataDic["CustomDimension"];
					foreach(KeyValuePair<string, object> entry in customDimensionInfoDic)
					{
						// JSON object keys are strings, so slot numbers are parsed back to ints.
						// For example the key "3" becomes slot 3. Values are stored as strings
						// whatever type they were saved with.
						int key = int.Parse(entry.Key);
						CustomDimensionDic.Add(key, entry.Value.ToString());					
					}
				}
				
				exceptionValue = 7;
				if(analyticReportDataDic.ContainsKey("CustomMetric"))
				{
					Dictionary<string, object> customMetricInfoDic = (Dictionary<string, object>)analyticReportDataDic["CustomMetric"];
					foreach(KeyValuePair<string, object> entry in customMetricInfoDic)
					{
						int key = int.Parse(entry.Key);
						CustomMetricDic.Add(key, entry.Value.ToString());
					}
				}
				
				
				// A hit is added only after all of its fields parse. An exception partway through
				// leaves the earlier entries in the list.
				EventHitBuilder eventHitBuilder = CreateEventHitBuilder(EventCategory, EventAction, EventLabel, EventValue, CustomDimensionDic, CustomMetricDic);
				m_EventHitBuilderList.Add(eventHitBuilder);
			}
	    }
	    catch(Exception)
	    {				
	        // The original exception is replaced by this one, which carries only the stage number.
	        throw new Exception("[CAnalyticReportHandler.StoreReportData] - Error message: Parsing error with exception value = " + exceptionValue + ".");
		}
	}
	
	
	
	/// <summary>
	/// Sets only the fields that hold a real value. Empty strings and -1 are the same "unset"
	/// markers used when saving, so a round trip does not set fields that were never set.
	/// </summary>
	private EventHitBuilder CreateEventHitBuilder(string eventCategory, string eventAction, string eventLabel, long eventValue, Dictionary<int, string> customDimensionDic, Dictionary<int, string> customMetricDic)
	{
		EventHitBuilder eventHitBuilder = new EventHitBuilder();
		if(!eventCategory.Equals(string.Empty)) eventHitBuilder.SetEventCategory(eventCategory);
		if(!eventAction.Equals(string.Empty)) eventHitBuilder.SetEventAction(eventAction);
		if(!eventLabel.Equals(string.Empty)) eventHitBuilder.SetEventLabel(eventLabel);
		if(eventValue != -1) eventHitBuilder.SetEventValue(eventValue);
		foreach(KeyValuePair<int, string> entry in customDimensionDic)
		{
			eventHitBuilder.SetCustomDimension(entry.Key, entry.Value);
		}
		foreach(KeyValuePair<int, string> entry in customMetricDic)
		{
			eventHitBuilder.SetCustomMetric(entry.Key, entry.Value);
		}
		return eventHitBuilder;
	}
	#endregion
	
	
	
	
	
	#region DATA STRUCTURE....
	#region GameMode-Action
	/// <summary>
	/// Each typed converter maps its report's fields onto the fixed key names, plus numbered custom
	/// dimension and metric slots. The slot numbers match across converters: dimensions 3, 4 and 5
	/// always hold account level, tracking ID and VIP level, dimension 1 holds the node ID and
	/// dimension 11 the item ID, and metric 4 holds coin. Keep a new field on its existing slot
	/// number.
	/// </summary>
	private Dictionary<string, object> SaveGameModeData(CAnalyticReportData analyticReportData)
	{
		CGameModeReportData data = analyticReportData as CGameModeReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.GameMode);
			analyticReportDataDic.Add("EventAction", data.WinOrLose);
			analyticReportDataDic.Add("EventLabel", data.Label);
			analyticReportDataDic.Add("EventValue", data.PlayTime);
			
			// Values are stored as objects here. After a save and reload they come back as
			// strings, through ToString in the parser.
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(1, data.NodeID);
			customDimensionDic.Add(2, data.CharactersID);
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region CoinIn-RewardAction
	/// <summary>
	/// A coin reward gain is saved with the game mode as its label. Only the three dimensions
	/// shared by every converter are written.
	/// </summary>
	private Dictionary<string, object> SaveCoinInRewardData(CAnalyticReportData analyticReportData)
	{
		CCoinInRewardReportData data = analyticReportData as CCoinInRewardReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.CoinIn);
			analyticReportDataDic.Add("EventAction", data.Reward);
			analyticReportDataDic.Add("EventLabel", data.GameMode);
			analyticReportDataDic.Add("EventValue", data.CoinQuantity);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region CoinIn-ExchangeAction
	/// <summary>
	/// Same layout as the reward converter, plus metric slot 5 for diamonds.
	/// </summary>
	private Dictionary<string, object> SaveCoinInExchangeData(CAnalyticReportData analyticReportData)
	{
		CCoinInExchangeReportData data = analyticReportData as CCoinInExchangeReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.CoinIn);
			analyticReportDataDic.Add("EventAction", data.Exchange);
			analyticReportDataDic.Add("EventLabel", data.ExchangeDetail);
			analyticReportDataDic.Add("EventValue", data.CoinQuantity);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			

			// Metric slot 5 holds diamonds, as it also does in the lottery converter.
			Dictionary<int, object> customMetricDic = new Dictionary<int, object>();
			customMetricDic.Add(5, data.Diamond);
			analyticReportDataDic.Add("CustomMetric", customMetricDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region CoinIn-GetEvetAction
	/// <summary>
	/// Adds dimension slot 6 for the event ID, which only this converter uses.
	/// </summary>
	private Dictionary<string, object> SaveCoinInGetEventData(CAnalyticReportData analyticReportData)
	{
		CCoinInGetEventReportData data = analyticReportData as CCoinInGetEventReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.CoinIn);
			analyticReportDataDic.Add("EventAction", data.GetEvent);
			analyticReportDataDic.Add("EventLabel", data.EventDetail);
			analyticReportDataDic.Add("EventValue", data.CoinQuantity);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(6, data.EventID);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region CoinOut-PurchaseAction-SkillPoints
	/// <summary>
	/// A skill point purchase is saved with the shared dimensions only.
	/// </summary>
	private Dictionary<string, object> SaveCoinOutPurchaseSkillPointData(CAnalyticReportData analyticReportData)
	{
		CCoinOutPurchaseSkillPointReportData data = analyticReportData as CCoinOutPurchaseSkillPointReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.CoinOut);
			analyticReportDataDic.Add("EventAction", data.Purchase);
			analyticReportDataDic.Add("EventLabel", data.SkillPoints);
			analyticReportDataDic.Add("EventValue", data.CoinQuantity);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region CoinOut-PurchaseAction-ShopDetail
	/// <summary>
	/// Dimension slot 11 carries the purchased item's ID, as it does in the other shop and soul
	/// stone purchase converters.
	/// </summary>
	private Dictionary<string, object> SaveCoinOutPurchaseShopDetailData(CAnalyticReportData analyticReportData)
	{
		CCoinOutPurchaseShopDetailReportData data = analyticReportData as CCoinOutPurchaseShopDetailReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.CoinOut);
			analyticReportDataDic.Add("EventAction", data.Purchase);
			analyticReportDataDic.Add("EventLabel", data.ShopDetail);
			analyticReportDataDic.Add("EventValue", data.CoinQuantity);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(11, data.ItemID);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Character-ID
	/// <summary>
	/// Writes the most dimensions of any converter: node, character level, grade and star, plus the
	/// side.
	/// </summary>
	private Dictionary<string, object> SaveCharacterData(CAnalyticReportData analyticReportData)
	{
		CCharacterReportData data = analyticReportData as CCharacterReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.CharacterID);
			analyticReportDataDic.Add("EventAction", data.WinOrLose);
			analyticReportDataDic.Add("EventLabel", data.GameMode);
			analyticReportDataDic.Add("EventValue", data.PlayTime);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(1, data.NodeID);
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(7, data.CharacterLevel);
			customDimensionDic.Add(8, data.CharacterGrade);
			customDimensionDic.Add(9, data.CharacterStar);
			// Slot 10 is written only for a non-empty side. When it is absent, the reloaded hit
			// has no dimension 10.
			if(!data.Side.Equals(string.Empty)) customDimensionDic.Add(10, data.Side);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region CharSoulStone-Purchase
	/// <summary>
	/// Records currency balances in metric slots 1, 2 and 4, alongside the purchased item in
	/// dimension 11.
	/// </summary>
	private Dictionary<string, object> SaveCharSoulStonePurchaseData(CAnalyticReportData analyticReportData)
	{
		CCharSoulStonePurchaseReportData data = analyticReportData as CCharSoulStonePurchaseReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.CharSoulStoneID);
			analyticReportDataDic.Add("EventAction", data.Purchase);
			analyticReportDataDic.Add("EventLabel", data.ShopDetail);
			analyticReportDataDic.Add("EventValue", data.Quantity);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(11, data.ItemID);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);

			// Slot 1 holds arena coin and slot 4 holds coin, the same as in the arena upgrade
			// converter.
			Dictionary<int, object> customMetricDic = new Dictionary<int, object>();
			customMetricDic.Add(1, data.ArenaCoin);
			customMetricDic.Add(2, data.CrusadeCoin);
			customMetricDic.Add(4, data.Coin);
			analyticReportDataDic.Add("CustomMetric", customMetricDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion

    #region CharSoulStone-Summon
    /// <summary>
    /// Summon and star-up share one layout. They differ only in the action field, so both put the
    /// character in dimension 2 and its star level in dimension 9.
    /// </summary>
    private Dictionary<string, object> SaveCharSoulStoneSummonData(CAnalyticReportData analyticReportData)
    {
        CCharSoulStoneSummonReportData data = analyticReportData as CCharSoulStoneSummonReportData;
        if (data != null)
        {
            Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
            analyticReportDataDic.Add("EventCategory", data.CharSoulStoneID);
            analyticReportDataDic.Add("EventAction", data.Summon);
            analyticReportDataDic.Add("EventLabel", data.StarLevel);
            analyticReportDataDic.Add("EventValue", data.Quantity);

            Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
            customDimensionDic.Add(2, data.CharID);
            customDimensionDic.Add(3, data.AccountLevel);
            customDimensionDic.Add(4, data.TrackingID);
            customDimensionDic.Add(5, data.VIPLevel);
            customDimensionDic.Add(9, data.CharStar);
            analyticReportDataDic.Add("CustomDimension", customDimensionDic);

            return analyticReportDataDic;
        }

        return null;
    }
    #endregion
	

	#region CharSoulStone-StarUp
	/// <summary>
	/// Same slot layout as the summon converter, with the star-up action in place of summon.
	/// </summary>
	private Dictionary<string, object> SaveCharSoulStoneStarUpData(CAnalyticReportData analyticReportData)
    {
        CCharSoulStoneStarUpReportData data = analyticReportData as CCharSoulStoneStarUpReportData;
        if (data != null)
        {
            Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
            analyticReportDataDic.Add("EventCategory", data.CharSoulStoneID);
            analyticReportDataDic.Add("EventAction", data.StarUp);
            analyticReportDataDic.Add("EventLabel", data.StarLevel);
            analyticReportDataDic.Add("EventValue", data.Quantity);

            Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
            customDimensionDic.Add(2, data.CharID);
            customDimensionDic.Add(3, data.AccountLevel);
            customDimensionDic.Add(4, data.TrackingID);
            customDimensionDic.Add(5, data.VIPLevel);
            customDimensionDic.Add(9, data.CharStar);
            analyticReportDataDic.Add("CustomDimension", customDimensionDic);
            return analyticReportDataDic;
        }

        return null;
    }
    #endregion

	
	#region Progression-AccountLv+1
	/// <summary>
	/// An account level-up is saved with the shared dimensions only.
	/// </summary>
	private Dictionary<string, object> SaveProgressionAccountLvUpData(CAnalyticReportData analyticReportData)
	{
		CProgressionAccountLvUpReportData data = analyticReportData as CProgressionAccountLvUpReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.ProgressionAccount);
			analyticReportDataDic.Add("EventAction", data.LevelUp);
			analyticReportDataDic.Add("EventLabel", data.AccountID);
			analyticReportDataDic.Add("EventValue", data.Value);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Progression-CharLv+1
	/// <summary>
	/// No label or value is written, so after a reload the hit has an empty label and value -1, and
	/// neither is set on the builder.
	/// </summary>
	private Dictionary<string, object> SaveProgressionCharLvUpData(CAnalyticReportData analyticReportData)
	{
		CProgressionCharLvUpReportData data = analyticReportData as CProgressionCharLvUpReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.ProgressionChar);
			analyticReportDataDic.Add("EventAction", data.LevelUp);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(2, data.CharID);
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(7, data.CharLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region ActionAP-Move
	/// <summary>
	/// Metric slot 3 holds play time here and in the cast-fury converter.
	/// </summary>
	private Dictionary<string, object> SaveActionAPMoveData(CAnalyticReportData analyticReportData)
	{
		CActionAPMoveReportData data = analyticReportData as CActionAPMoveReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.ActionAP);
			analyticReportDataDic.Add("EventAction", data.Move);
			analyticReportDataDic.Add("EventLabel", data.GameMode);
			analyticReportDataDic.Add("EventValue", data.NumOfAction);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(1, data.NodeID);
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			
			
			Dictionary<int, object> customMetricDic = new Dictionary<int, object>();
			customMetricDic.Add(3, data.PlayTime);
			analyticReportDataDic.Add("CustomMetric", customMetricDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region ActionAP-CastFury
	/// <summary>
	/// Identical layout to the move converter except for the action field.
	/// </summary>
	private Dictionary<string, object> SaveActionAPCastFuryData(CAnalyticReportData analyticReportData)
	{
		CActionAPCastFuryReportData data = analyticReportData as CActionAPCastFuryReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.ActionAP);
			analyticReportDataDic.Add("EventAction", data.CastFury);
			analyticReportDataDic.Add("EventLabel", data.GameMode);
			analyticReportDataDic.Add("EventValue", data.NumOfAction);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(1, data.NodeID);
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			
			
			Dictionary<int, object> customMetricDic = new Dictionary<int, object>();
			customMetricDic.Add(3, data.PlayTime);
			analyticReportDataDic.Add("CustomMetric", customMetricDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Progression-CharPromote
	/// <summary>
	/// Writes no label or value. Dimension 8 holds the grade, 11 the items used, and metric 4 the
	/// coin spent.
	/// </summary>
	private Dictionary<string, object> SaveProgressionCharPromoteData(CAnalyticReportData analyticReportData)
	{
		CProgressionCharPromoteReportData data = analyticReportData as CProgressionCharPromoteReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.ProgressionChar);
			analyticReportDataDic.Add("EventAction", data.Promote);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(2, data.CharID);
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(8, data.CharGrade);
			customDimensionDic.Add(11, data.ItemsID);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			

			Dictionary<int, object> customMetricDic = new Dictionary<int, object>();
			customMetricDic.Add(4, data.Coin);
			analyticReportDataDic.Add("CustomMetric", customMetricDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Progress-CharStar+1
	/// <summary>
	/// Writes no label or value. The character's star level goes in dimension 9.
	/// </summary>
	private Dictionary<string, object> SaveProgressionCharStarUpData(CAnalyticReportData analyticReportData)
	{
		CProgressionCharStarUpReportData data = analyticReportData as CProgressionCharStarUpReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.ProgressionChar);
			analyticReportDataDic.Add("EventAction", data.StarUp);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(2, data.CharID);
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(9, data.CharStar);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Progression-SkillsLv+1
	/// <summary>
	/// Sets a label (the skill ID) but no value. The skill level goes in dimension 12 and the coin
	/// spent in metric 4.
	/// </summary>
	private Dictionary<string, object> SaveProgressionSkillLvUpData(CAnalyticReportData analyticReportData)
	{
		CProgressionSkillsLvUpReportData data = analyticReportData as CProgressionSkillsLvUpReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.ProgressionSkills);
			analyticReportDataDic.Add("EventAction", data.LevelUp);
			analyticReportDataDic.Add("EventLabel", data.SkillID);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(2, data.CharID);
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(12, data.SkillLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			
			Dictionary<int, object> customMetricDic = new Dictionary<int, object>();
			customMetricDic.Add(4, data.Coin);
			analyticReportDataDic.Add("CustomMetric", customMetricDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Lottery-Purchase
	/// <summary>
	/// Writes neither label nor value. The spend goes into metric 4 for coin and metric 5 for
	/// diamonds.
	/// </summary>
	private Dictionary<string, object> SaveLotteryPurchaseReportData(CAnalyticReportData analyticReportData)
	{
		CLotteryPurchaseTypeReportData data = analyticReportData as CLotteryPurchaseTypeReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.Lottery);
			analyticReportDataDic.Add("EventAction", data.PurchaseType);

			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);


			Dictionary<int, object> customMetricDic = new Dictionary<int, object>();
			customMetricDic.Add(4, data.Coin);
			customMetricDic.Add(5, data.Diamond);
			analyticReportDataDic.Add("CustomMetric", customMetricDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Progression-ArenaUpgrade
	/// <summary>
	/// The upgrade level goes in dimension 13. The arena coin and coin spent go in metrics 1 and 4.
	/// </summary>
	private Dictionary<string, object> SaveProgressionArenaUpgradeData(CAnalyticReportData analyticReportData)
	{
		CProgressionArenaUpgradeReportData data = analyticReportData as CProgressionArenaUpgradeReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.ProgressionArena);
			analyticReportDataDic.Add("EventAction", data.Upgrade);
			analyticReportDataDic.Add("EventLabel", data.UpgradeID);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(13, data.UpgradeLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			
			
			Dictionary<int, object> customMetricDic = new Dictionary<int, object>();
			customMetricDic.Add(1, data.ArenaCoin);
			customMetricDic.Add(4, data.Coin);
			analyticReportDataDic.Add("CustomMetric", customMetricDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region EnergyOut-Use
	/// <summary>
	/// Energy use is saved with the node ID in dimension 1, the same slot the battle-related
	/// converters use.
	/// </summary>
	private Dictionary<string, object> SaveEnergyOutUseData(CAnalyticReportData analyticReportData)
	{
		CEnergyOutUseReportData data = analyticReportData as CEnergyOutUseReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.EnergyOut);
			analyticReportDataDic.Add("EventAction", data.Use);
			analyticReportDataDic.Add("EventLabel", data.GameMode);
			analyticReportDataDic.Add("EventValue", data.Quantity);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(1, data.NodeID);
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region CoinOut-CollectDaily
	/// <summary>
	/// A daily sign-in collection is saved with the shared dimensions only.
	/// </summary>
	private Dictionary<string, object> SaveCoinOutCollectDailyData(CAnalyticReportData analyticReportData)
	{
		CCoinOutCollectDailyReportData data = analyticReportData as CCoinOutCollectDailyReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.CoinOut);
			analyticReportDataDic.Add("EventAction", data.Collect);
			analyticReportDataDic.Add("EventLabel", data.DailySignIn);
			analyticReportDataDic.Add("EventValue", data.CoinQuantity);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Account-DailyLogin
	/// <summary>
	/// Dimension 14 holds the last active day, which only this converter writes.
	/// </summary>
	private Dictionary<string, object> SaveAccountDailyLoginData(CAnalyticReportData analyticReportData)
	{
		CAccountDailyLoginReportData data = analyticReportData as CAccountDailyLoginReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.Account);
			analyticReportDataDic.Add("EventAction", data.DailyLogin);
			analyticReportDataDic.Add("EventLabel", data.AccountID);
			analyticReportDataDic.Add("EventValue", data.Times);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(14, data.LastActiveDay);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Account-PlayTime
	/// <summary>
	/// Converts the report that SendAccountPlayTimeAnalyticReport queues. The play-time period, in
	/// milliseconds, becomes the event value.
	/// </summary>
	private Dictionary<string, object> SaveAccountPlayTimeData(CAnalyticReportData analyticReportData)
	{
		CAccountPlayTimeReportData data = analyticReportData as CAccountPlayTimeReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.Account);
			analyticReportDataDic.Add("EventAction", data.PlayTime);
			analyticReportDataDic.Add("EventLabel", data.AccountID);
			analyticReportDataDic.Add("EventValue", data.PeriodOfPlayTime);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Crusade-WSR
	/// <summary>
	/// Dimension 15 holds the pack ID, shared with the crusade purchase converter.
	/// </summary>
	private Dictionary<string, object> SaveCrusadeWSRData(CAnalyticReportData analyticReportData)
	{
		CCrusadeWSRReportData data = analyticReportData as CCrusadeWSRReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.Crusade);
			analyticReportDataDic.Add("EventAction", data.WSR);
			analyticReportDataDic.Add("EventLabel", data.AccountID);
			analyticReportDataDic.Add("EventValue", data.Value);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(15, data.PackID);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region Crusade-Purchase
	/// <summary>
	/// The diamonds spent become the event value. The account ID is written again in dimension 16.
	/// </summary>
	private Dictionary<string, object> SaveCrusadePurchaseData(CAnalyticReportData analyticReportData)
	{
		CCrusadePurchaseReportData data = analyticReportData as CCrusadePurchaseReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.Crusade);
			analyticReportDataDic.Add("EventAction", data.Purchase);
			analyticReportDataDic.Add("EventLabel", data.TicketOrRevive);
			analyticReportDataDic.Add("EventValue", data.Diamond);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(15, data.PackID);
			customDimensionDic.Add(16, data.AccountID);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	
	
	#region CrusadeCoinOut-PurchaseAction-ShopDetail
	/// <summary>
	/// Like the regular shop converter, but it uses crusade coin and also writes the account ID in
	/// dimension 16.
	/// </summary>
	private Dictionary<string, object> SaveCrusadeCoinOutPurchaseShopDetailData(CAnalyticReportData analyticReportData)
	{
		CCrusadeCoinOutPurchaseShopDetailReportData data = analyticReportData as CCrusadeCoinOutPurchaseShopDetailReportData;
		if(data != null)
		{
			Dictionary<string, object> analyticReportDataDic = new Dictionary<string, object>();
			analyticReportDataDic.Add("EventCategory", data.CrusadeCoinOut);
			analyticReportDataDic.Add("EventAction", data.Purchase);
			analyticReportDataDic.Add("EventLabel", data.ShopDetail);
			analyticReportDataDic.Add("EventValue", data.CrusadeCoinQuantity);
			
			
			Dictionary<int, object> customDimensionDic = new Dictionary<int, object>();
			customDimensionDic.Add(3, data.AccountLevel);
			customDimensionDic.Add(4, data.TrackingID);
			customDimensionDic.Add(5, data.VIPLevel);
			customDimensionDic.Add(11, data.ItemID);
			customDimensionDic.Add(16, data.AccountID);
			analyticReportDataDic.Add("CustomDimension", customDimensionDic);
			return analyticReportDataDic;
		}
		
		return null;
	}
	#endregion
	#endregion
	
	
	
	
	/// <summary>
	/// The first instance registers itself and survives scene loads. Every instance then resets its
	/// play-time state and creates its hit list.
	/// </summary>
	void Awake()
	{
		if(Instance == null)
		{
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}
		// Play time does not build up until DoStartPlayTime is set by a resume from pause or by an
		// outside caller.
		DoStartPlayTime = false;
		DoPause = false;
		m_PeriodOfPlayTime = 0.0f;
		// Created here so the load step in Start and any pause callback have a list to use.
		m_EventHitBuilderList = new List<EventHitBuilder>();
	}

	// Use this for initialization
	void Start () 
	{
		// The timer is created in Start, so LateUpdate must not run before Start has run.
		mTimer = new JTimer();
		mTimer.SetCountDown(m_ExecutionInterval);

		// Asks the manager's rule to dispatch hits before the offline file is loaded.
		CAnalyticReportManager.Instance.AnalyticReportRule.DoDispatchHits();
		// Loads hits saved by an earlier session. They are sent starting from the first timer
		// tick.
		LoadAllRemainingAnalyticReport();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Adds up real frame time only while the flag is set. The total is kept in seconds and
		// turned into milliseconds when reported.
		if(DoStartPlayTime)
		{
			m_PeriodOfPlayTime += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Sending happens in LateUpdate so that reports queued during this frame's Update calls are
	/// already in the lists.
	/// </summary>
	void LateUpdate()
	{
		mTimer.Update(Time.deltaTime);
		// IsJustDone is expected to be true for only the one update in which the countdown ends.
		// The countdown is then restarted for the next interval.
		if(mTimer.IsJustDone())
		{
			// At most one reloaded hit and one queued report go out per tick, both taken from the
			// end of their lists.
			ExecuteRemainingAnalyticReport();
			ExecuteAnalyticReport();
			mTimer.SetCountDown(m_ExecutionInterval);
		}
	}

    /// <summary>
    /// Called both on pause (true) and on resume (false). On every call it queues a play-time
    /// report if the user has logged in, then saves a snapshot.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) 
	{
		// State changes only on a real change. Pausing stops play-time counting and resuming
		// restarts it, so repeated calls with the same status do nothing here.
		if(DoPause != pauseStatus)
		{
			DoPause = pauseStatus;
			DoStartPlayTime = !DoPause;
		}

		// Queued before the save below, so the latest play time is part of the snapshot written to
		// disk.
		if(DoLogin)
		{
			SendAccountPlayTimeAnalyticReport();
		}
			
		// Runs on resume as well as on pause, so the file is rewritten each time and deleted when
		// nothing is pending.
		SaveAllRemainingAnalyticReport();
    }
	
	void OnApplicationQuit()
	{
	}
	
	/// <summary>
	/// Last pause status seen, used to spot changes in OnApplicationPause.
	/// </summary>
	private bool DoPause;
	/// <summary>
	/// Seconds counted while DoStartPlayTime is set. Only Awake sets it back to zero, so each
	/// report carries the running total.
	/// </summary>
	private float m_PeriodOfPlayTime;
	/// <summary>
	/// Public switch for counting play time. OnApplicationPause also sets it to the opposite of the
	/// pause state.
	/// </summary>
	public bool DoStartPlayTime;
	/// <summary>
	/// Must be set by outside code before pauses produce play-time reports.
	/// </summary>
	public bool DoLogin;

	/// <summary>
	/// Builds a play-time report and puts it in the queue. At most one such report is waiting at a
	/// time, because an existing one is replaced in place.
	/// </summary>
	private void SendAccountPlayTimeAnalyticReport()
	{
		string Account = "Account";
		string PlayTime = "PlayTime";
		// The account ID is the profile name with every "anonymous:" substring removed. The
		// tracking ID below keeps the full name.
		string AccountID = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
		// Seconds become milliseconds and are truncated, so 12.5 seconds gives 12500 and 0.0004
		// seconds gives 0.
		long PeriodOfPlayTime = (long)(m_PeriodOfPlayTime * 1000.0f);
		// Pads the level to three digits over two steps. Level 7 gives "007" here, level 42 gives
		// "042" on the next line, and level 150 stays "150".
		string AccountLevel = (JUserProfile.Instance.Level < 10)? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
		AccountLevel = (JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100)? "0" + JUserProfile.Instance.Level.ToString() : AccountLevel;
		// Pads the VIP level to two digits, so 3 becomes "03" and 12 stays "12".
		string VIPLevel = (JUserProfile.Instance.VIP._VIP < 10)? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
		string TrackingID = JUserProfile.Instance.Name;

		CAccountPlayTimeReportData analyticReportData = new CAccountPlayTimeReportData(Account, PlayTime, AccountID, PeriodOfPlayTime, AccountLevel, VIPLevel, TrackingID);
		// Replacing only the data entry leaves the paired action at the same index. The matching
		// action is already there, and the two lists stay the same length.
		for(int i = 0; i < CAnalyticReportManager.Instance.AnalyticReportDataList.Count; i++)
		{
			CAccountPlayTimeReportData data = CAnalyticReportManager.Instance.AnalyticReportDataList[i] as CAccountPlayTimeReportData;
			if(data != null)
			{
				CAnalyticReportManager.Instance.AnalyticReportDataList[i] = analyticReportData;
				return;
			}
		}
		// A new report adds its action and its data together, so the lists stay paired.
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add((System.Action<CAnalyticReportData>)CAnalyticReportManager.Instance.AnalyticReportRule.ReportAccountPlayTime);
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add(analyticReportData);
	}
	
	/// <summary>
	/// Sends the newest queued report by calling its paired action with its data. The queue is
	/// therefore drained last-in, first-out, one per tick.
	/// </summary>
	private void ExecuteAnalyticReport()
	{
		m_AnalyticReportActionList = CAnalyticReportManager.Instance.AnalyticReportActionList;
		m_AnalyticReportDataList = CAnalyticReportManager.Instance.AnalyticReportDataList;
		// Mismatched list lengths block all sending until the lists match again, because pairs
		// would otherwise be taken from different indexes.
		if(m_AnalyticReportActionList == null || m_AnalyticReportDataList == null || m_AnalyticReportActionList.Count != m_AnalyticReportDataList.Count) return;
		
		
		if(m_AnalyticReportActionList.Count > 0)
		{
			// When the counts are equal, both indexes point at the last slot, so the action and
			// data taken here form the most recent pair.
			int actionIndex = (m_AnalyticReportActionList.Count - 1);
			int dataIndex = (m_AnalyticReportDataList.Count - 1);
			
	        Action<CAnalyticReportData> a = m_AnalyticReportActionList[actionIndex];
			CAnalyticReportData analyticReportData = m_AnalyticReportDataList[dataIndex];
			// The pair is removed only after the call returns. An exception from the action leaves
			// the pair at the end of the queue.
			a(analyticReportData);

			// Removing by the current last index is the same as removing the pair just sent, as
			// long as the action did not change the lists.
			m_AnalyticReportActionList.RemoveAt((m_AnalyticReportActionList.Count - 1));
			m_AnalyticReportDataList.RemoveAt((m_AnalyticReportDataList.Count - 1));
		}
	}
	
	/// <summary>
	/// Sends one reloaded hit per tick, newest first, and drops it from the list once LogEvent
	/// returns.
	/// </summary>
	private void ExecuteRemainingAnalyticReport()
	{
		if(m_EventHitBuilderList.Count > 0)
		{
			int actionIndex = (m_EventHitBuilderList.Count - 1);
			
			// Goes through the manager's rule object, the same one that Start asks to dispatch
			// hits.
			CAnalyticReportManager.Instance.AnalyticReportRule.LogEvent(m_EventHitBuilderList[actionIndex]);

			m_EventHitBuilderList.RemoveAt(actionIndex);
		}
	}
}
