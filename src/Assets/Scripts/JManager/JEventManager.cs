/*
 * Loads timed game events from the EVENT_CONFIG online config and reports which of them are active
 * now. Refresh requests the config, and OnOnlineConfigComplete unwraps the response, rebuilds
 * m_Event from the EventAnnouncement and EventAchievement lists, then raises CompleteEvent. Each
 * JAnnouEvent or JAchivementEvent parses its own dictionary in Load, sharing time handling in
 * JGameEvent.translateTime and popup parsing in PopupEvent. Achievement events also turn their
 * task entries into JTaskInfo objects and push them into the manager through AddEventTaskInvidual,
 * so GetTaskInfo can find them by ID later. GetActiveEvent filters m_Event by each event's time
 * window against server time.
 */
using System;
using System.Collections.Generic;
using JCore;
using JCore.MiniJSON;
using JClientV2;

public class JEventManager
{
	/// <summary>
	/// Selects how translateTime reads an event's from and to numbers. Normal is the first member,
	/// so it is also the Mode an event keeps when the mode string matches none of the three names.
	/// </summary>
	public enum EAnnouEventMode
	{
		Normal,
		Daily,
		Weekly,
	}

	/// <summary>
	/// Set from an achievement's "type". Only the exact string "guild" gives Guild, and Invidual is
	/// also the default when "type" is absent.
	/// </summary>
	public enum EAchievmentType
	{
		Invidual,
		Guild,
	}

	/// <summary>
	/// Base for both event kinds. It holds the mode, the UTC window and the raw display dictionary,
	/// which subclasses fill in Load.
	/// </summary>
	public class JGameEvent
	{
		/// <summary>
		/// Popup text for an event, plus an optional list of related task names, each paired with a
		/// percentage.
		/// </summary>
		public class PopupEvent
		{
			public string Tab;
			public string Title;
			public string Time;
			public string Content;
			public string Button;

			public string[] TaskRelated;
			public int[] TaskRelatedPercent;
			
			public PopupEvent()
			{
				
			}

			/// <summary>
			/// Copies each present key with ToString. Absent text keys keep their earlier values,
			/// while a missing taskRelated resets both arrays to null.
			/// </summary>
			public void Load(Dictionary<string, object> data)
			{
				if (data.ContainsKey ("tab")) {
					Tab = data ["tab"].ToString ();
				}

				if (data.ContainsKey ("title")) {
					Title = data ["title"].ToString ();
				}

				if (data.ContainsKey ("time")) {
					Time = data ["time"].ToString ();
				}

				if (data.ContainsKey ("content")) {
					Content = data ["content"].ToString ();
				}

				if (data.ContainsKey ("button")) {
					Button = data ["button"].ToString ();
				}

				// The value is a comma list of name%percent pairs, so "a%50,b%30" gives
				// TaskRelated {"a","b"} and TaskRelatedPercent {50,30}.
				if (data.ContainsKey ("taskRelated")) {
					string[] taskrelated = data ["taskRelated"].ToString ().Split (new char[]{ ',' });

					TaskRelated = new string[taskrelated.Length];
					TaskRelatedPercent = new int[taskrelated.Length];

					for (int i = 0; i < taskrelated.Length; i++) {
						string[] temp = taskrelated [i].Split (new char[]{ '%' });

						TaskRelated [i] = temp [0];
						// An entry without '%' leaves temp with one element, so temp[1] throws
						// IndexOutOfRangeException. A percent that is not an integer throws
						// FormatException from int.Parse.
						TaskRelatedPercent [i] = int.Parse(temp [1]);
					}
				} else {
					TaskRelated = null;
					TaskRelatedPercent = null;
				}
			}
		}
		
		public JEventManager.EAnnouEventMode Mode { get; protected set; }
		public DateTime UTCFrom { get; protected set; }
		public DateTime UTCTo { get; protected set; }
		/// <summary>
		/// A successful Load replaces this with an empty dictionary when "display" is absent, so
		/// GetKey can call ContainsKey on it.
		/// </summary>
		public Dictionary<string, object> DisplayData { get; protected set; }

		public PopupEvent popupEvent;
		
		/// <summary>
		/// Both ends are inclusive, so an event whose UTCTo equals the current server time still
		/// counts as active. It compares against JTimeManager's server time, not the device clock.
		/// </summary>
		public bool IsActive()
		{
			DateTime nowTime = JTimeManager.GetServerTimeNowAsDateTime();

			return (nowTime >= UTCFrom && nowTime <= UTCTo);
		}

		/// <summary>
		/// Falls back to an empty string when the display data has no "title"; a stored value comes
		/// back through ToString.
		/// </summary>
		public string GetTitle()
		{
			return GetKey ("title", string.Empty).ToString ();
		}

		public object GetKey(string key, object def = null)
		{
			if (DisplayData.ContainsKey (key)) {
				return DisplayData[key];
			}

			return def;
		}

		/// <summary>
		/// Both strings must parse as long, or long.Parse throws. Mode picks the JSystem
		/// conversion, so callers must set Mode first. Normal reads the values as milliseconds
		/// since the Unix epoch, while Daily and Weekly pass them to the begin-of-day and
		/// begin-of-week helpers.
		/// </summary>
		protected void translateTime(string from, string to)
		{			
			long timeFrom = long.Parse (from);
			long timeTo = long.Parse (to);
			
			switch (Mode) {
			case JEventManager.EAnnouEventMode.Normal:
				UTCFrom = JSystem.FromMillisecondsSinceUnixEpoch (timeFrom);
				UTCTo = JSystem.FromMillisecondsSinceUnixEpoch (timeTo);
				break;
			case JEventManager.EAnnouEventMode.Daily:
				UTCFrom = JSystem.MillisecondsSinceBeginDayInUTC (timeFrom);
				UTCTo = JSystem.MillisecondsSinceBeginDayInUTC (timeTo);
				break;
			case JEventManager.EAnnouEventMode.Weekly:
				UTCFrom = JSystem.MillisecondsSinceBeginWeekInUTC (timeFrom);
				UTCTo = JSystem.MillisecondsSinceBeginWeekInUTC (timeTo);
				break;
			}
		}
	}

	/// <summary>
	/// Which display in main menu
	/// </summary>
	public class JAnnouEvent : JGameEvent
	{
		/// <summary>
		/// Maps a button name to an icon entry and a text entry, both read from the "mainmenu"
		/// display block.
		/// </summary>
		public class MainMenuEvent
		{
			public Dictionary<string, object> Icon = new Dictionary<string, object>();
			public Dictionary<string, object> Text = new Dictionary<string, object>();
			
			public MainMenuEvent()
			{
				
			}

			public void Load(Dictionary<string, object> data)
			{
				if (data.ContainsKey("icon")) {
					Icon = data["icon"] as Dictionary<string, object>;
				}

				if (data.ContainsKey("text")) {
					Text = data["text"] as Dictionary<string, object>;
				}
			}

			/// <summary>
			/// Both outputs start as empty strings. It returns true when either dictionary has the
			/// button, so a button with only an icon still succeeds and leaves text empty.
			/// </summary>
			public bool GetEvent(string button, out string icon, out string text)
			{
				icon = string.Empty;
				text = string.Empty;
			
				bool ret = false;
			
				if (Icon.ContainsKey(button)) {
					icon = Icon[button].ToString();
					ret = true;
				}
			
				if (Text.ContainsKey(button)) {
					text = Text[button].ToString();
					ret = true;
				}
			
				return ret;
			}
		}

		public class GameMode
		{
			public string Panel;
			public string Icon;
			public string Text;
			public string TimeInterval;
			public string DateInterval;
			
			public GameMode()
			{
				
			}
		
			public void Load(Dictionary<string, object> data)
			{
				if (data.ContainsKey("panel")) {
					Panel = data["panel"].ToString();
				}

				if (data.ContainsKey("icon")) {
					Icon = data["icon"].ToString();
				}

				if (data.ContainsKey("text")) {
					Text = data["text"].ToString();
				}
					
				// A literal "null" string is stored as an empty string rather than the text
				// "null".
				if (data.ContainsKey("timeInterval")) {
					if (data["timeInterval"].ToString().Equals("null")) {
						TimeInterval = string.Empty;
					}
					else {
						TimeInterval = data["timeInterval"].ToString();
					}
				}
				
				if (data.ContainsKey("dateInterval")) {
					DateInterval = data["dateInterval"].ToString();
				}
			}
		}

		public string id;
		public MainMenuEvent mainMenuEvent;
		public GameMode gameMode;
		
		public JAnnouEvent()
		{
			
		}
		
		/// <summary>
		/// Returns false, and the manager drops the event, when data is null or lacks mode, from or
		/// to. Otherwise it parses the display sub-blocks and the time window and returns true.
		/// </summary>
		public bool Load(Dictionary<string, object> data) 
		{
			if (data == null) {
				return false;
			}
		
			if (!data.ContainsKey("mode") || !data.ContainsKey("from") || !data.ContainsKey("to")) {
				return false;
			}
	
			string mode = data["mode"].ToString();
			
			// An unknown mode string leaves Mode at its default Normal, so the event's times are
			// read as epoch milliseconds.
			if (mode == "normal") {
				Mode = JEventManager.EAnnouEventMode.Normal;
			}
			else if (mode == "daily") {
				Mode = JEventManager.EAnnouEventMode.Daily;
			}
			else if (mode == "weekly") {
				Mode = JEventManager.EAnnouEventMode.Weekly;
			}
			
			string from = data["from"].ToString();
			string to = data["to"].ToString();
		
			if (data.ContainsKey("display"))
			{
				DisplayData = data["display"] as Dictionary<string, object>;
				
				if (DisplayData.ContainsKey("id")) {
					id = DisplayData["id"].ToString();
				}
				
				if (DisplayData.ContainsKey("mainmenu")) {
					// Sub-objects are created only when their key exists, so mainMenuEvent,
					// popupEvent and gameMode stay null for events without those blocks.
					if (mainMenuEvent == null) {
						mainMenuEvent = new MainMenuEvent();
					}

					mainMenuEvent.Load(DisplayData["mainmenu"] as Dictionary<string, object>);
				}

				if (DisplayData.ContainsKey("popup"))
				{
					if (popupEvent == null) {
						popupEvent = new PopupEvent();
					}

					popupEvent.Load(DisplayData["popup"] as Dictionary<string, object>);
				}
				
				if (DisplayData.ContainsKey("gamemode")) {
					if (gameMode == null) {
						gameMode = new GameMode();
					}

					gameMode.Load(DisplayData["gamemode"] as Dictionary<string, object>);
				}
			}
		
			if (DisplayData == null) {
				DisplayData = new Dictionary<string, object>();
			}

			// Runs after Mode has been set above. A from or to that is not a number throws here
			// instead of returning false.
			translateTime (from, to);
			
			return true;
		}
	}

	public class JAchivementEvent : JGameEvent
	{
		public JAchivementEvent()
		{

		}

		/// <summary>
		/// Validates like the announcement Load, then also reads "type", turns logic.tasks into
		/// JTaskInfo entries on ins, and reads only the popup from the display block. Tasks are
		/// added to ins before this returns true.
		/// </summary>
		public bool Load(JEventManager ins, Dictionary<string, object> data) 
		{
			if (data == null) {
				return false;
			}
		
			if (!data.ContainsKey("mode") || !data.ContainsKey("from") || !data.ContainsKey("to")) {
				return false;
			}
			
			string mode = data["mode"].ToString();
			
			if (mode == "normal") {
				Mode = JEventManager.EAnnouEventMode.Normal;
			}
			else if (mode == "daily") {
				Mode = JEventManager.EAnnouEventMode.Daily;
			}
			else if (mode == "weekly") {
				Mode = JEventManager.EAnnouEventMode.Weekly;
			}

			if (data.ContainsKey("type")) {
				string type = data ["type"].ToString ();

				if (type == "guild") {
					Type = JEventManager.EAchievmentType.Guild;
				} else {
					Type = JEventManager.EAchievmentType.Invidual;
				}
			}
			
			string from = data["from"].ToString();
			string to = data["to"].ToString();
			
			translateTime (from, to);

			if (data.ContainsKey ("logic")) {
				Dictionary<string, object> Logic = data ["logic"] as Dictionary<string, object>;

				if (Logic.ContainsKey ("tasks")) {
					List<object> Tasks = Logic["tasks"] as List<object>;

					ParseInvidualTask(ins, Tasks);
				}
			}

			if (data.ContainsKey("display"))
			{
				DisplayData = data["display"] as Dictionary<string, object>;

				if (DisplayData.ContainsKey("popup"))
				{
					if (popupEvent == null) {
						popupEvent = new PopupEvent();
					}

					popupEvent.Load(DisplayData["popup"] as Dictionary<string, object>);
				}
			}
			
			if (DisplayData == null) {
				DisplayData = new Dictionary<string, object>();
			}
			
			return true;
		}
		
		public EAchievmentType Type { get; private set; }

		/// <summary>
		/// Each entry in Tasks must be a dictionary with rewardRankLabel, id, title, des, turn and
		/// reward, or the indexer throws KeyNotFoundException. One content dictionary is cleared
		/// and refilled per task and then handed to a new JTaskInfo's LoadJson. Type is fixed to
		/// "event" and both time fields are set to empty strings.
		/// </summary>
		private void ParseInvidualTask(JEventManager ins, List<object> Tasks) 
		{
			Dictionary<string, object> content = new Dictionary<string, object>();

			for (int i = 0; i < Tasks.Count; i++) {
				Dictionary<string, object> taskInfo = Tasks[i] as Dictionary<string, object>;

				content.Clear();

				content["RewardRankLabel"] = taskInfo["rewardRankLabel"];
				content["_ID"] = taskInfo["id"];

				content["Type"] = "event";

				content["Title"] = taskInfo["title"];
				content["Des"] = taskInfo["des"];
				content["Turn"] = taskInfo["turn"];
				content["TimeConditon"] = string.Empty;
				content["AppearTime"] = string.Empty;
				content["RawReward"] = taskInfo["reward"] as Dictionary<string, object>;

				JTaskInfo info = new JTaskInfo();
				info.LoadJson(content);

				ins.AddEventTaskInvidual(info);
			}
		}
	}

	/// <summary>
	/// Holds every successfully loaded event of both kinds; it is rebuilt on each refresh that
	/// yields a usable payload.
	/// </summary>
	List<JGameEvent> m_Event = new List<JGameEvent>();

	/// <summary>
	/// Raised with false when the request fails and with true after parsing. A response that
	/// decodes to null raises nothing.
	/// </summary>
	public event Action<bool> CompleteEvent;

	public JEventManager ()
	{
		
	}

	/// <summary>
	/// Asynchronous: the results arrive in OnOnlineConfigComplete.
	/// </summary>
	public void Refresh()
	{
		JServerManager.Instance.GetOnlineConfig ("EVENT_CONFIG", OnOnlineConfigComplete);
	}

	private void OnOnlineConfigComplete(JClientV2.JResponse response)
	{
		if (response.IsSuccess () == false) {
			if (CompleteEvent != null) {
				CompleteEvent (false);
			}
			
			return;
		}

		Dictionary<string, object> ret = response.DecodeDataAsDic ();

		//temporary fix, since response returns {"d": {"d": {JSON}}}
		if (ret == null) {
			return;
		}

		// The value under "d" is itself a JSON string, so it is deserialized a second time to
		// reach the event lists.
		if (ret.ContainsKey ("d")) {
			ret = Json.Deserialize (ret ["d"].ToString ()) as Dictionary<string, object>;
		}
		
		if (ret == null) {
			return;
		}

		// Cleared only after a usable payload is found, so a null decode keeps the previous
		// events.
		m_Event.Clear ();

		if (ret.ContainsKey ("EventAnnouncement")) {
			List<object> eventList = ret["EventAnnouncement"] as List<object>;

			for (int i = 0; i < eventList.Count; i++) {
				JAnnouEvent e = new JAnnouEvent();
				bool retEvent = e.Load(eventList[i] as Dictionary<string, object>);
				
				if (retEvent) {
					m_Event.Add (e);
				}
			}
		}

		if (ret.ContainsKey ("EventAchievement")) {
			// The task list is cleared only when EventAchievement is present. A config without
			// that key keeps the tasks from the previous refresh, while m_Event loses the
			// achievement events.
			m_EventTaskInfoInvidual.Clear ();

			List<object> eventList = ret["EventAchievement"] as List<object>;

			for (int i = 0; i < eventList.Count; i++) {
				JAchivementEvent e = new JAchivementEvent();
				
				bool retEvent = e.Load(this, eventList[i] as Dictionary<string, object>);

				if (retEvent) {
					m_Event.Add (e);
				}
			}
		}

		if (CompleteEvent != null) {
			CompleteEvent (true);
		}
	}

	/// <summary>
	/// JTaskInfo objects built from achievement tasks, filled through AddEventTaskInvidual during
	/// JAchivementEvent.Load.
	/// </summary>
	List<JTaskInfo> m_EventTaskInfoInvidual = new List<JTaskInfo>();

	private void AddEventTaskInvidual(JTaskInfo task)
	{
		m_EventTaskInfoInvidual.Add (task);
	}

	/// <summary>
	/// Searches linearly and returns the first task whose ID matches, so with duplicate IDs the
	/// earliest added wins. Returns null when nothing matches.
	/// </summary>
	public JTaskInfo GetTaskInfo(string id) 
	{
		for (int i = 0; i < m_EventTaskInfoInvidual.Count; i++) {
			if (m_EventTaskInfoInvidual[i].ID == id) {
				return m_EventTaskInfoInvidual[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Clears the caller's list before filling it, so one list can be reused between calls. Results
	/// keep the order of m_Event.
	/// </summary>
	public void GetActiveEvent(List<JGameEvent> output)
	{
		output.Clear ();

		for (int i = 0; i < m_Event.Count; i++) {
			if (m_Event [i].IsActive ()) {
				output.Add(m_Event[i]);
			}
		}
	}
}
