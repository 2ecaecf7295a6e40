using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// The host of the game on the Unity stand-in: what the engine's scenes hold and what the player's fingers and
	/// eyes do. It builds the roots of each scene (cameras, the three canvases with the panels that the scene holds,
	/// the EventSystem, the game's CUGUIConfig, and once the analytics' "GAInit"), builds them again after each
	/// scene load, runs the frame loop and plays typed commands:
	///   click &lt;object path&gt;         a finger down and up on the object, through the EventSystem
	///   type &lt;object path&gt; &lt;text&gt;    the InputField's text, then the end of its edit (a Slider: dragged to the number)
	///   swipe &lt;path&gt; &lt;path or x,z&gt;  a finger (the mouse's button) down on the screen over the first object (a battle's
	///                               character), dragged over the second object or the ground's point x,z, held there
	///                               a frame, and up
	///   frames &lt;n&gt;                  n frames
	///   screen                      the active UI: object paths with their text, sprite and button state
	///   quit
	/// A path is the object's full path from its root ("Canvas/LoginPanel/Login_01/Login") or the end of one
	/// ("Login_01/Login"), when it names one active object only. Active siblings of the same name (a list's rows)
	/// are told apart by their place: "Grid/AvatarItem#2" is the second. After click and type the frames run until the
	/// UI settles.
	/// </summary>
	public class PlayerHost
	{
		#region Constants
		public const string FIRST_SCENE			= "StartingupScene";

		public const float	FRAME_TIME			= 0.05f;

		// The UI has settled when the screen stays the same this many frames and this long (the game's server answers in real time;
		// the frames outlast an animator state, one second, so that what a panel does once its animation ends is seen)...
		private const int	SETTLE_FRAMES		= 30;
		private const int	SETTLE_MS			= 400;
		// ...or, at the latest, after this many frames
		private const int	MAX_SETTLE_FRAMES	= 1200;
		private const int	FRAME_SLEEP_MS		= 5;

		private const string PANEL_PATH			= "Prefabs/UGUI/Panels/";

		// A play scene (a node's SceneID, CUGUIManager.SwitchPlayScene) holds the play panel's view and the map's
		// pieces and the links between them, which CCampaignMode finds by name ("piece1".., "link1"..)
		private const string PLAY_PANEL			= "Play";
		private const int	MAP_PIECES			= 3;
		// A piece's ground, where a finger on the screen meets the map: a box whose top is the plane y = 0 that the characters
		// walk on, wider than the piece and the way to it
		private const float	PIECE_GROUND_SIZE	= 2000f;

		// The project's layers that the game's code knows by number: the characters' (CCharacterController puts them on
		// "character"), which the touch input's rays look for with the mask 512, and the map's ground, mask 1024 (CTouchInput)
		private const int	CHARACTER_LAYER		= 9;
		private const int	GROUND_LAYER		= 10;

		// A play scene's canvases are under its "UI" object (CMatchManager makes one for a scene that has none; the tutorial's
		// pointer on CanvasOnTop finds the play panel's Canvas through it: CTutorialManager.ShowSwipeDirection)
		private const string PLAY_SCENE_UI		= "UI";

		// The panels that each scene of the game holds (CUGUIManager shows them without loading them: IsLoadDefault),
		// under Canvas; the HUD's view goes under CanvasOnTop as "HUD". Any other scene is a play scene.
		private static readonly Dictionary<string, string[]> s_ScenePanels = new Dictionary<string, string[]>
		{
			{ "StartingupScene",	new string[] { "DLCPanel", "LoginPanel" } },
			{ "MainMenuScene",		new string[] { "MainMenuPanel", "MailBoxPanel" } },
		};

		private static readonly Dictionary<string, string> s_SceneHUD = new Dictionary<string, string>
		{
			{ "MainMenuScene",		"HUDPanel" },
		};
		#endregion

		#region Member
		private bool			m_IsStarted;
		private bool			m_IsQuit;
		private List<string>	m_Errors = new List<string>();
		#endregion

		#region Properties
		public bool IsQuit
		{
			get { return m_IsQuit; }
		}

		/// <summary>The errors and exceptions the game has logged since the start.</summary>
		public List<string> Errors
		{
			get { return m_Errors; }
		}

		public string SceneName
		{
			get { return SceneManager.GetActiveScene().name; }
		}
		#endregion

		#region Start and stop
		/// <summary>Loads the first scene and runs the frames until its UI settles.</summary>
		public void Start()
		{
			if (m_IsStarted)
			{
				return;
			}
			m_IsStarted = true;
			m_IsQuit = false;

			// The game's assemblies are loaded at the start, as the engine loads them, so that a view finds the
			// components of every one of them (AmplifyColorEffect on the play scene's camera)
			foreach (AssemblyName name in typeof(CUGUIConfig).Assembly.GetReferencedAssemblies())
			{
				Assembly.Load(name);
			}

			LayerMask.SetLayerName(CHARACTER_LAYER, "character");

			SceneManager.sceneLoaded += OnSceneLoaded;
			Application.logMessageReceived += OnLogMessage;
			Application.quitting += OnQuitting;

			SceneManager.LoadScene(FIRST_SCENE);
			Settle();
		}

		/// <summary>Ends the game: every object of the scenes, the kept ones too, is destroyed.</summary>
		public void Stop()
		{
			if (!m_IsStarted)
			{
				return;
			}
			m_IsStarted = false;

			SceneManager.sceneLoaded -= OnSceneLoaded;
			Application.logMessageReceived -= OnLogMessage;
			Application.quitting -= OnQuitting;

			foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			{
				UnityEngine.Object.DestroyImmediate(root);
			}
		}
		#endregion

		#region Commands
		/// <summary>Plays one typed command and returns what it prints.</summary>
		public string Execute(string line)
		{
			line = line == null ? string.Empty : line.Trim();
			if (line.Length == 0)
			{
				return string.Empty;
			}

			int space = line.IndexOf(' ');
			string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
			string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();

			switch (command)
			{
				case "click":
					return Click(rest);
				case "type":
					return Type(rest);
				case "swipe":
					return Swipe(rest);
				case "frames":
					return Frames(rest);
				case "screen":
					return Screen();
				case "quit":
					Application.Quit();
					m_IsQuit = true;
					return "bye";
				default:
					return "unknown command: " + command + " (click <path>, type <path> <text>, swipe <path> <path or x,z>, frames <n>, screen, quit)";
			}
		}

		private string Click(string path)
		{
			string error;
			GameObject target = FindActive(path, out error);
			if (target == null)
			{
				return error;
			}
			StandaloneInputModule module = InputModule();
			if (module == null)
			{
				return "no EventSystem with an input module";
			}

			string targetPath = PathOf(target);
			bool clicked = module.Tap(target);
			Settle();
			return clicked ? "clicked " + targetPath : "nothing took the click on " + targetPath;
		}

		private string Type(string args)
		{
			string path;
			string text;
			if (!SplitPath(args, out path, out text))
			{
				return "usage: type <path> <text>";
			}

			string error;
			GameObject target = FindActive(path, out error);
			if (target == null)
			{
				return error;
			}
			StandaloneInputModule module = InputModule();
			if (module == null)
			{
				return "no EventSystem with an input module";
			}

			string targetPath = PathOf(target);
			bool typed = module.Type(target, text);
			Settle();
			return typed ? "typed \"" + text + "\" into " + targetPath : targetPath + " takes no text";
		}

		// The finger goes down over the first object, moves over the end in the next frame and is lifted in the one after,
		// as the game reads a drag: the mouse's button down, held while it moves, and up
		private string Swipe(string args)
		{
			string fromPath;
			string toPath;
			bool split = SplitPath(args, out fromPath, out toPath);
			toPath = split ? toPath.Trim().Trim('"') : null;
			if (!split || fromPath.Length == 0 || toPath.Length == 0)
			{
				return "usage: swipe <path> <path or x,z>";
			}

			string error;
			GameObject from = FindActive(fromPath, out error);
			if (from == null)
			{
				return error;
			}
			GameObject toObject = null;
			Vector3 to;
			if (!TryGroundPoint(toPath, out to))
			{
				toObject = FindActive(toPath, out error);
				if (toObject == null)
				{
					return error;
				}
				to = toObject.transform.position;
			}

			Camera camera = Camera.main;
			if (camera == null)
			{
				return "no camera shows the world";
			}
			Vector3 start = OnScreen(camera, from.transform.position);
			Vector3 end = OnScreen(camera, to);
			string toName = toObject == null ? toPath : PathOf(toObject);
			if (start.z < 0f || end.z < 0f)
			{
				return (start.z < 0f ? PathOf(from) : toName) + " is out of the screen";
			}

			Input.SetMouse(start, true);
			RunFrame();
			// the finger rests a frame over the end before it is lifted: the touch input takes the enemy under it only by
			// snapping, when the touch comes nearer to it than the frame before (CTouchInput.AutoSnapEnemy)
			Input.SetMouse(end, true);
			RunFrame();
			RunFrame();
			Input.SetMouse(end, false);
			RunFrame();
			Settle();
			return "swiped " + PathOf(from) + " to " + toName;
		}

		// The screen's pixel over the world's point (z 0), or z -1 when the screen does not show it
		private static Vector3 OnScreen(Camera camera, Vector3 position)
		{
			Vector3 point = camera.WorldToScreenPoint(position);
			if (point.z <= 0f || point.x < 0f || point.x > UnityEngine.Screen.width || point.y < 0f || point.y > UnityEngine.Screen.height)
			{
				return new Vector3(point.x, point.y, -1f);
			}
			return new Vector3(point.x, point.y, 0f);
		}

		// The first word, an object's path, which may be quoted ("TicketLottery (0)/1"), and the rest after it; false when
		// its quote is not closed
		private static bool SplitPath(string args, out string path, out string rest)
		{
			path = null;
			rest = null;
			if (args.StartsWith("\""))
			{
				int end = args.IndexOf('"', 1);
				if (end < 0)
				{
					return false;
				}
				path = args.Substring(1, end - 1);
				rest = args.Substring(end + 1).TrimStart();
				return true;
			}
			int space = args.IndexOf(' ');
			path = space < 0 ? args : args.Substring(0, space);
			rest = space < 0 ? string.Empty : args.Substring(space + 1);
			return true;
		}

		// "x,z": a point of the ground, in world units
		private static bool TryGroundPoint(string text, out Vector3 point)
		{
			point = Vector3.zero;
			string[] parts = text.Split(',');
			float x;
			float z;
			if (parts.Length != 2
				|| !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				|| !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
			{
				return false;
			}
			point = new Vector3(x, 0f, z);
			return true;
		}

		private string Frames(string count)
		{
			int n;
			if (!int.TryParse(count, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) || n < 0)
			{
				return "usage: frames <n>";
			}
			for (int i = 0; i < n && !m_IsQuit; i++)
			{
				RunFrame();
			}
			return "ran " + n + " frames";
		}

		/// <summary>The active UI, as the renderer would draw it: each active object of the canvases that shows something.</summary>
		public string Screen()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("scene ").Append(SceneName).Append('\n');
			foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			{
				if (root == null || !root.activeInHierarchy)
				{
					continue;
				}
				if (root.GetComponent<Canvas>() != null)
				{
					Describe(root.transform, root.name, builder);
				}
				else if (root.name == PLAY_SCENE_UI)
				{
					// A play scene's canvases show under the ends of their paths, as the others' do ("Canvas/Play/...")
					for (int i = 0; i < root.transform.childCount; i++)
					{
						Transform canvas = root.transform.GetChild(i);
						if (canvas.gameObject.activeSelf && canvas.GetComponent<Canvas>() != null)
						{
							Describe(canvas, canvas.name, builder);
						}
					}
				}
			}
			return builder.ToString().TrimEnd('\n');
		}
		#endregion

		#region Frames
		private void RunFrame()
		{
			PlayerLoop.RunFrame(FRAME_TIME);
			Thread.Sleep(FRAME_SLEEP_MS);
		}

		// Runs frames until the screen has stayed the same for a while and shows no loading (a blank screen is a scene still
		// loading). The screen of a battle does not
		// settle (its bars and timer move on with the frames): once it shows, the frames stop after a while too.
		private void Settle()
		{
			string last = null;
			int stableFrames = 0;
			int battleFrames = 0;
			Stopwatch stable = Stopwatch.StartNew();
			for (int i = 0; i < MAX_SETTLE_FRAMES && !m_IsQuit; i++)
			{
				RunFrame();
				battleFrames = IsBattle() ? battleFrames + 1 : 0;
				if (battleFrames >= SETTLE_FRAMES)
				{
					return;
				}
				string now = Screen();
				if (now != last || IsWaitingForServer() || now.IndexOf('\n') < 0)
				{
					last = now;
					stableFrames = 0;
					stable.Restart();
					continue;
				}
				stableFrames++;
				if (stableFrames >= SETTLE_FRAMES && stable.ElapsedMilliseconds >= SETTLE_MS && !IsLoading())
				{
					return;
				}
			}
		}

		// A request of the game is on its way to the server or its answer not handed back yet.
		private static bool IsWaitingForServer()
		{
			return JCore.Net.HTTP.JHttpService.GetInstance().PendingCount > 0;
		}

		// A play scene shows its play panel and no popup: the battle plays on.
		private bool IsBattle()
		{
			GameObject canvas = GameObject.Find("Canvas");
			GameObject top = GameObject.Find("CanvasOnTop");
			Transform play = canvas == null ? null : canvas.transform.Find(PLAY_PANEL);
			Transform popups = top == null ? null : top.transform.Find("Popup");
			if (s_ScenePanels.ContainsKey(SceneName) || play == null || !play.gameObject.activeInHierarchy || popups == null)
			{
				return false;
			}
			for (int i = 0; i < popups.childCount; i++)
			{
				if (popups.GetChild(i).gameObject.activeSelf)
				{
					return false;
				}
			}
			return true;
		}

		// The game's loading popup is up: an answer of the server is awaited.
		private static bool IsLoading()
		{
			GameObject top = GameObject.Find("CanvasOnTop");
			Transform popup = top == null ? null : top.transform.Find("Popup/Loading");
			return popup != null && popup.gameObject.activeInHierarchy;
		}
		#endregion

		#region Scenes
		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			BuildScene(scene.name);
		}

		// What the scene holds: the cameras, the canvases with the scene's panels and the Pooler that pooled UI goes
		// under (floating texts, bars), the EventSystem and the game's CUGUIConfig; the analytics' GAInit is kept
		// across scenes (CAnalyticReportHandler), so it is made once.
		// A play scene has no Main Camera of its own: the match's camera is the view that CMatchManager loads.
		private static void BuildScene(string sceneName)
		{
			bool isPlayScene = !s_ScenePanels.ContainsKey(sceneName);
			if (!isPlayScene)
			{
				GameObject mainCamera = new GameObject("Main Camera");
				mainCamera.tag = "MainCamera";
				mainCamera.AddComponent<Camera>();
			}

			GameObject uiCameraObject = new GameObject("UICamera");
			Camera uiCamera = uiCameraObject.AddComponent<Camera>();
			uiCamera.orthographic = true;

			// The 3D scene's camera, that a panel showing models puts over the UI (CLotteryPanel)
			GameObject camera3D = new GameObject("3DCamera");
			camera3D.AddComponent<Camera>();

			GameObject ui = isPlayScene ? new GameObject(PLAY_SCENE_UI) : null;
			GameObject canvasBG = NewCanvas("CanvasBG", uiCamera, 0, ui);
			NewChild(canvasBG, "Background");

			GameObject canvas = NewCanvas("Canvas", uiCamera, 1, ui);
			string[] panels;
			if (s_ScenePanels.TryGetValue(sceneName, out panels))
			{
				foreach (string panel in panels)
				{
					GameObject view = NewView(PANEL_PATH + panel, panel, canvas);
					if (view != null)
					{
						view.SetActive(false);
					}
				}
			}
			NewChild(canvas, "Pooler");

			GameObject canvasOnTop = NewCanvas("CanvasOnTop", uiCamera, 2, ui);
			string hudPanel;
			GameObject hud = null;
			if (s_SceneHUD.TryGetValue(sceneName, out hudPanel))
			{
				hud = NewView(PANEL_PATH + hudPanel, "HUD", canvasOnTop);
			}
			if (hud == null)
			{
				hud = NewChild(canvasOnTop, "HUD");
			}
			hud.SetActive(false);
			NewChild(canvasOnTop, "Pooler");
			NewChild(canvasOnTop, "Popup");

			GameObject eventSystem = new GameObject("EventSystem");
			eventSystem.AddComponent<EventSystem>();
			eventSystem.AddComponent<StandaloneInputModule>();

			GameObject config = new GameObject("UGUIConfig");
			config.AddComponent<CUGUIConfig>().DefaultScene = sceneName;

			if (GameObject.Find("GAInit") == null)
			{
				GameObject analytics = new GameObject("GAInit");
				analytics.AddComponent<GoogleAnalyticsV3>();
				analytics.AddComponent<CAnalyticReportHandler>();
			}

			if (isPlayScene)
			{
				BuildPlayScene(canvas, canvasOnTop);
			}
		}

		// What a play scene holds besides its canvases: the play panel, the tutorial's pointer (CUGUIManager.FollowUI:
		// CTutorialManager puts it over a skill button, its first child's Animator points), the map's pieces, each with its ground,
		// and their links (a link's Animator plays when the party crosses it), the light and the manager of the characters' shadows
		// (JShadowManager), and the match's GameManager (CMatchManager: it loads the camera and starts the mode of
		// the match that the game loaded).
		private static void BuildPlayScene(GameObject canvas, GameObject canvasOnTop)
		{
			GameObject view = NewView(PANEL_PATH + PLAY_PANEL, PLAY_PANEL, canvas);
			if (view != null)
			{
				view.SetActive(false);
			}

			GameObject followUI = NewChild(canvasOnTop, "FollowUI");
			followUI.AddComponent<CUGUIFollow>();
			GameObject hand = NewChild(followUI, "Hand");
			hand.AddComponent<Image>();
			hand.AddComponent<Animator>();
			followUI.SetActive(false);

			for (int i = 1; i <= MAP_PIECES; i++)
			{
				GameObject piece = new GameObject("piece" + i);
				piece.layer = GROUND_LAYER;
				BoxCollider ground = piece.AddComponent<BoxCollider>();
				ground.center = new Vector3(0f, -0.5f, 0f);
				ground.size = new Vector3(PIECE_GROUND_SIZE, 1f, PIECE_GROUND_SIZE);
				if (i < MAP_PIECES)
				{
					new GameObject("link" + i).AddComponent<Animator>();
				}
			}

			new GameObject("Shadow Light").AddComponent<Light>().type = LightType.Directional;
			new GameObject("JShadowManager").AddComponent<JShadowManager>();

			new GameObject("GameManager").AddComponent<CMatchManager>();
		}

		private static GameObject NewCanvas(string name, Camera camera, int sortingOrder, GameObject parent)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			Canvas canvas = go.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = camera;
			canvas.sortingOrder = sortingOrder;
			go.AddComponent<CanvasScaler>();
			go.AddComponent<GraphicRaycaster>();
			return go;
		}

		private static GameObject NewChild(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		private static GameObject NewView(string path, string name, GameObject parent)
		{
			UnityEngine.Object view = Resources.Load(path);
			if (view == null)
			{
				UnityEngine.Debug.LogError("[Player] The scene's view " + path + " is missing");
				return null;
			}
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(view);
			go.name = name;
			go.transform.SetParent(parent.transform, false);
			return go;
		}
		#endregion

		#region Objects
		private static StandaloneInputModule InputModule()
		{
			GameObject go = GameObject.Find("EventSystem");
			return go == null ? null : go.GetComponent<StandaloneInputModule>();
		}

		// The active object at path: a full path from a root, or the end of exactly one active object's path.
		private static GameObject FindActive(string path, out string error)
		{
			error = null;
			path = path.Trim().Trim('/');
			if (path.Length == 0)
			{
				error = "no object path given";
				return null;
			}

			List<GameObject> matches = new List<GameObject>();
			foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			{
				if (root != null && root.activeInHierarchy)
				{
					Collect(root.transform, root.name, path, matches);
				}
			}

			foreach (GameObject go in matches)
			{
				if (PathOf(go) == path)
				{
					return go;
				}
			}
			if (matches.Count == 1)
			{
				return matches[0];
			}
			if (matches.Count == 0)
			{
				error = "no active object at " + path;
				return null;
			}

			StringBuilder builder = new StringBuilder("more than one active object at " + path + ":");
			foreach (GameObject go in matches)
			{
				builder.Append("\n  ").Append(PathOf(go));
			}
			error = builder.ToString();
			return null;
		}

		private static void Collect(Transform t, string fullPath, string path, List<GameObject> matches)
		{
			if (fullPath == path || fullPath.EndsWith("/" + path, StringComparison.Ordinal))
			{
				matches.Add(t.gameObject);
			}
			for (int i = 0; i < t.childCount; i++)
			{
				Transform child = t.GetChild(i);
				if (child.gameObject.activeSelf)
				{
					Collect(child, fullPath + "/" + SegmentOf(child), path, matches);
				}
			}
		}

		// The child's name, with its place among its active siblings of that name when there are several ("Row#2")
		private static string SegmentOf(Transform child)
		{
			Transform parent = child.parent;
			if (parent == null)
			{
				return child.name;
			}
			int place = 0;
			int count = 0;
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform sibling = parent.GetChild(i);
				if (sibling.name == child.name && sibling.gameObject.activeSelf)
				{
					count++;
					if (sibling == child)
					{
						place = count;
					}
				}
			}
			return count > 1 ? child.name + "#" + place : child.name;
		}

		private static string PathOf(GameObject go)
		{
			string path = SegmentOf(go.transform);
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				path = SegmentOf(t) + "/" + path;
			}
			return path;
		}

		// One line for each active object that shows something: its text, its sprite, its button or field.
		private static void Describe(Transform t, string path, StringBuilder builder)
		{
			GameObject go = t.gameObject;
			StringBuilder line = new StringBuilder();

			Text text = go.GetComponent<Text>();
			if (text != null && text.enabled)
			{
				line.Append("  text \"").Append(Escape(text.text)).Append('"');
			}
			Image image = go.GetComponent<Image>();
			if (image != null && image.enabled)
			{
				line.Append("  image");
				if (image.sprite != null)
				{
					line.Append(' ').Append(image.sprite.name);
				}
			}
			InputField field = go.GetComponent<InputField>();
			if (field != null)
			{
				line.Append("  input \"").Append(Escape(field.text)).Append('"');
			}
			Slider slider = go.GetComponent<Slider>();
			if (slider != null)
			{
				line.Append("  slider ").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture));
			}
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null)
			{
				line.Append(toggle.isOn ? "  toggle on" : "  toggle off");
			}
			Button button = go.GetComponent<Button>();
			if (button != null)
			{
				line.Append(button.interactable ? "  button" : "  button disabled");
			}

			if (line.Length > 0)
			{
				builder.Append(path).Append(line).Append('\n');
			}

			for (int i = 0; i < t.childCount; i++)
			{
				Transform child = t.GetChild(i);
				if (child.gameObject.activeSelf)
				{
					Describe(child, path + "/" + SegmentOf(child), builder);
				}
			}
		}

		private static string Escape(string s)
		{
			return s == null ? string.Empty : s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"");
		}
		#endregion

		#region Log
		private void OnLogMessage(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
			{
				lock (m_Errors)
				{
					m_Errors.Add(condition);
				}
			}
		}

		private void OnQuitting()
		{
			m_IsQuit = true;
		}
		#endregion
	}
}
