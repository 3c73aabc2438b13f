// The UI canvas as Unity's scene and prefabs hold it: UIScreenManager with its screens, UIWindowManager with one window
// per id, their serialized fields and binding contexts, the list rows and the float-text and wait-overlay prefabs.
// Print shows the current screen, the open windows, their bound values, list rows and clickable handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Scripts.GameModels;
using Assets.Scripts.Items;
using Assets.Scripts.new_UI;
using Assets.Scripts.new_UI.Menu;
using Assets.Scripts.User;
using Foundation.Databinding;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Mode = Foundation.Databinding.BindingContext.BindingContextMode;

public static class SceneUI
{
	public static readonly List<UIWindow> Windows = new List<UIWindow>();
	// The last value each model sent per member: what its widgets show (some getters return a constant).
	static readonly Dictionary<(object, string), object> Sent = new Dictionary<(object, string), object>();

	// Window id, behaviour, stackable. Stackable windows slide in and out: the stack counts on the slide
	// out to keep the window under the top one and open it again when the top closes. The confirmation
	// dialog closes at once: its buttons often lead straight to another window, which would otherwise
	// find it still sliding out, keep it under itself and bring it back.
	static readonly (UIWindowId id, Type type, bool stack)[] WindowTable =
	{
		(UIWindowId.ArenaChallenge, typeof(UIWindowArenaChallenge), true),
		(UIWindowId.ArenaChallengePopUp, typeof(UIWindowArenaChallengePopUp), false),
		(UIWindowId.BundleItem, typeof(UIWindowBundleItem), true),
		(UIWindowId.Confirmation, typeof(UIWindowConfirmation), true),
		(UIWindowId.DailyGift, typeof(UIWindowDailyGift), true),
		(UIWindowId.FacebookFriends, typeof(UIWindowFacebookFriends), true),
		(UIWindowId.FacebookLogin, typeof(UIWindowFacebookLogin), true),
		(UIWindowId.FreeCoins, typeof(UIWindowFreeCoins), true),
		(UIWindowId.GameResult, typeof(UIWindowGameResult), false),
		(UIWindowId.GameResultMessage, typeof(UIWindowGameResultMessage), false),
		(UIWindowId.LevelUp, typeof(UIWindowLevelUp), false),
		(UIWindowId.NotEnoughFunds, typeof(UIWindowNotEnoughFunds), true),
		(UIWindowId.RateUs, typeof(UIWindowRateUs), true),
		(UIWindowId.Settings, typeof(UIWindowSettings), true),
		(UIWindowId.Shop, typeof(UIWindowShop), true),
		(UIWindowId.TurnOnNotification, typeof(UIWindowTurnOnNotification), true),
		(UIWindowId.UserProfile, typeof(UIWindowUserProfile), true),
		(UIWindowId.WatchMoreVideos, typeof(UIWindowWatchMoreVideos), true),
	};

	static readonly string[] LevelUpRects =
	{
		"_badgeTransform", "_levelUpIconTransform", "_levelUpFromTransform", "_levelUpToTransform", "_hcReceivedPanelTransform",
		"_hcReceivedPanelFrom", "_hcReceivedPanelTo", "_arenaUnlockedPanelTransform", "_arenaUnlockedPanelFrom", "_arenaUnlockedPanelTo",
	};

	static readonly string[] SettingsToggles =
		{ "_soundToggle", "_myStatusToggle", "_friendsStatusToggle", "_iOSSoundToggle", "_iOSMyStatusToggle", "_iOSFriendsStatusToggle" };

	public static void Build(List<GameObject> roots)
	{
		// Both lists are cleared so a second Build keeps no windows or sent values from the
		// objects it replaces.
		Windows.Clear();
		Sent.Clear();
		RegisterPrefabs();
		var events = new GameObject("EventSystem");
		events.SetActive(false);
		events.AddComponent<EventSystem>();
		roots.Add(events);

		var canvas = new GameObject("Canvas", typeof(RectTransform));
		canvas.SetActive(false);
		var canvasRect = (RectTransform)canvas.transform;
		canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
		// The canvas centre sits at the centre of the screen in pixels.
		canvasRect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		canvas.AddComponent<Canvas>();
		roots.Add(canvas);

		// Screens: every one but Top is hidden by UIScreenManager.Awake.
		var screens = Node(canvas, "Screens");
		screens.AddComponent<UIScreenManager>();
		Model<UIScreen>(screens, "TopScreen", UIScreenId.Top);
		Model<UIScreenLoading>(screens, "LoadingScreen", UIScreenId.Loading);
		BuildMainMenu(Model<UIScreenMainMenu>(screens, "MainMenuScreen", UIScreenId.MainMenu));
		BuildSearching(Model<UIScreenSearchingOpponent>(screens, "SearchingOpponentScreen", UIScreenId.SearchingOpponent));
		BuildInGame(Model<UIScreenInGame>(screens, "InGameScreen", UIScreenId.InGame));

		// The change log wakes between the two managers: after UIScreenManager, and hears window events before UIWindowManager.
		Node(canvas, "UILog").AddComponent<UILog>();
		// Windows: inactive in the scene until opened.
		var windows = Node(canvas, "Windows");
		windows.AddComponent<UIWindowManager>();
		foreach (var (id, type, stack) in WindowTable)
			Windows.Add(BuildWindow(windows, id, type, stack, (stack || id == UIWindowId.ArenaChallengePopUp) && id != UIWindowId.Confirmation));
	}

	// ---- building ------------------------------------------------------------------------------

	/// <summary>A UI child: stretched over its parent when w is 0, else w x h at (x, y) from the parent's centre.</summary>
	static GameObject Node(GameObject parent, string name, float w = 0, float h = 0, float x = 0, float y = 0)
	{
		var rect = Wire.Add<RectTransform>(parent, name);
		// A w of 0 means stretch, and h is then ignored, so a zero-width node cannot be made; x
		// and y still apply as an offset.
		if (w == 0) { rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one; rect.sizeDelta = Vector2.zero; }
		else rect.sizeDelta = new Vector2(w, h);
		rect.anchoredPosition = new Vector2(x, y);
		return rect.gameObject;
	}

	static T Part<T>(GameObject parent, string name, float w = 0, float h = 0, float x = 0, float y = 0) where T : Component =>
		Node(parent, name, w, h, x, y).AddComponent<T>();

	static RectTransform Rect(GameObject parent, string name, float w = 100, float h = 100, float x = 0, float y = 0) =>
		(RectTransform)Node(parent, name, w, h, x, y).transform;

	/// <summary>A screen (or any model behaviour) with a BindingContext bound to itself.</summary>
	static T Model<T>(GameObject parent, string name, UIScreenId? id = null) where T : MonoBehaviour
	{
		var model = Part<T>(parent, name);
		// Only screens pass an id; the other models have no _id set here.
		if (id.HasValue) Wire.Set(model, "_id", id.Value);
		Bind(model);
		return model;
	}

	static void Bind(MonoBehaviour model)
	{
		model.gameObject.AddComponent<BindingContext>().ViewModel = model;
		// Every update is recorded so Members can show the sent value when a getter disagrees with
		// it.
		if (model is IObservableModel observable) observable.OnBindingUpdate += m => Sent[(model, m.Name)] = m.Value;
	}

	static BindingContext Row(GameObject parent, string name, float w, float h)
	{
		var context = Node(parent, name, w, h).AddComponent<BindingContext>();
		// Row templates use mock binding, so each row binds to the data item it is given.
		context.ContextMode = Mode.MockBinding;
		return context;
	}

	static GameObject List(GameObject parent, string member, string row, float w, float h)
	{
		var content = Node(parent, member);
		var list = content.AddComponent<ListBinder>();
		// The node carries the model member's name ("Arenas", "Items", "Emoticons"), and the
		// list's source reads that member.
		list.Source.MemberName = member;
		list.Template = Row(content, row, w, h).gameObject;
		return content;
	}

	/// <summary>Arena pages: a ScrollRect whose content holds one page per arena, in list order.</summary>
	static ScrollSnapRect Pages(GameObject parent)
	{
		// Each page is one screen wide and 900 tall.
		var scroll = Part<ScrollRect>(parent, "ArenaScroll", Screen.width, 900);
		scroll.viewport = Rect(scroll.gameObject, "Viewport", Screen.width, 900);
		scroll.content = (RectTransform)List(scroll.viewport.gameObject, "Arenas", "ArenaPage", Screen.width, 900).transform;
		return scroll.gameObject.AddComponent<ScrollSnapRect>();
	}

	/// <summary>The special-offer widget; its CurrentItem child context makes the offered bundle clickable (Buy).</summary>
	static void Offer(GameObject parent)
	{
		var offer = Model<SpecialOfferListener>(parent, "SpecialOffer");
		var item = Node(offer.gameObject, "OfferItem").AddComponent<BindingContext>();
		// The child context binds to the CurrentItem property of the offer model.
		item.ContextMode = Mode.PropBinding;
		item.PropertyName = "CurrentItem";
	}

	static AnimationCurve Ease() => AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	static void BuildMainMenu(UIScreenMainMenu menu)
	{
		var go = menu.gameObject;
		Wire.Set(menu, "_arenaScrollSnap", Pages(go));
		var newsfeed = Part<Image>(go, "Newsfeed", 120, 120, 440, 860);
		Wire.Set(menu, "NewsfeedIcon", newsfeed);
		Wire.Set(menu, "NewsfeedAnimator", newsfeed.gameObject.AddComponent<Animator>());
		Offer(go);
	}

	static void BuildSearching(UIScreenSearchingOpponent screen)
	{
		var animator = Part<UIScreenSearchingOpponentAnimator>(screen.gameObject, "Animator");
		var go = animator.gameObject;
		var opponent = Rect(go, "Opponent", Screen.width, 500, 0, 500);
		Wire.Set(animator, "_vsTransform", Rect(go, "VS", 200, 200));
		Wire.Set(animator, "_vsAnimationCurve", Ease());
		Wire.Set(animator, "_playerPanelAnimationCurve", Ease());
		Wire.Set(animator, "_opponentTransform", opponent);
		// The opponent panel slides in from x = Screen.width to 0 at y = 500; the local panel
		// mirrors it from x = -Screen.width at y = -500.
		Wire.Set(animator, "_opponentStartTransform", Rect(go, "OpponentStart", 10, 10, Screen.width, 500));
		Wire.Set(animator, "_opponentEndTransform", Rect(go, "OpponentEnd", 10, 10, 0, 500));
		Wire.Set(animator, "_localTransform", Rect(go, "Local", Screen.width, 500, 0, -500));
		Wire.Set(animator, "_localStartTransform", Rect(go, "LocalStart", 10, 10, -Screen.width, -500));
		Wire.Set(animator, "_localEndTransform", Rect(go, "LocalEnd", 10, 10, 0, -500));
		Wire.Set(animator, "_imageFlicker", Part<Image>(opponent.gameObject, "Roulette", 300, 300).gameObject.AddComponent<ImageFlicker>());
		Wire.Set(screen, "_animator", animator);
	}

	static void BuildInGame(UIScreenInGame screen)
	{
		var go = screen.gameObject;
		Wire.Set(screen, "_localAvatarRect", Rect(go, "LocalAvatar", 200, 200, -400, -860));
		var emoticons = Node(go, "EmoticonPanel", Screen.width, 500, 0, 0);
		emoticons.AddComponent<CanvasGroup>();
		emoticons.AddComponent<EmoticonSelectionPanel>();
		List(emoticons, "Emoticons", "Emoticon", 300, 100);

		var dropDown = Part<InGameDropDownPanel>(go, "DropDownPanel");
		var buttons = Node(dropDown.gameObject, "ButtonPanel", 400, 600, 340, 1200);
		var exit = Part<Button>(buttons, "ExitButton", 300, 100);
		exit.onClick.AddListener(dropDown.OnExitButtonClick);
		dropDown.buttons = new[] { exit };
		dropDown.DropDownPanelInPos = Rect(dropDown.gameObject, "InPos", 10, 10, 340, 1200);
		dropDown.DropDownPanelOutPos = Rect(dropDown.gameObject, "OutPos", 10, 10, 340, 600);
		Wire.Set(dropDown, "_buttonPanel", buttons.transform);
		// The drop-down panel starts hidden.
		dropDown.gameObject.SetActive(false);

		Model<UITutorial>(go, "Tutorial");
		var info = Model<UITutorialInfo>(go, "TutorialInfo");
		info.topText = Rect(info.gameObject, "TopText", 900, 200, 0, 500);
		info.botomText = Rect(info.gameObject, "BottomText", 900, 200, 0, -500);
	}

	static UIWindow BuildWindow(GameObject parent, UIWindowId id, Type type, bool stack, bool tween)
	{
		var go = Node(parent, id + "Window");
		var window = (UIWindow)go.AddComponent(type);
		Wire.Set(window, "_id", id);
		Wire.Set(window, "_isStackable", stack);
		Bind(window);
		var body = go;
		// Tweened windows get a 60% black backdrop and a View child; content goes under View, so
		// the view slides while the backdrop fades. Untweened windows keep their content on the
		// window itself.
		if (tween)
		{
			var fade = Part<Image>(go, "Backdrop");
			fade.color = new Color(0f, 0f, 0f, 0.6f);
			// View is added after Backdrop, so as the later sibling it draws on top.
			body = Node(go, "View");
			var tweener = go.AddComponent<UITweenForWindow>();
			Wire.Set(tweener, "_tweenViewRect", body.transform);
			Wire.Set(tweener, "_fadeBackground", fade);
			Wire.Set(tweener, "_openTweenInfo", new UITweenForWindowInfo { TweenType = UITweenForWindowType.SlideBottom, Time = 0.3f, Easing = Ease() });
			Wire.Set(tweener, "_closeTweenInfo", new UITweenForWindowInfo { TweenType = UITweenForWindowType.SlideBottom, Time = 0.3f, Easing = Ease() });
		}
		switch (window)
		{
			case UIWindowArenaChallenge _: Wire.Set(window, "_arenaScrollSnap", Pages(body)); break;
			case UIWindowBundleItem _: Offer(body); break;
			case UIWindowFacebookFriends friends: BuildFriends(friends, body); break;
			case UIWindowFreeCoins _: Wire.Set(window, "_freeCurrencyTimerModule", Model<FreeCurrencyTimerModule>(body, "FreeGift")); break;
			case UIWindowShop _: List(body, "Items", "ShopItem", 1000, 200); break;
			case UIWindowGameResult _:
				var xp = Part<TextMeshProUGUI>(body, "XP", 300, 100, 0, 200);
				Wire.Set(window, "_xpText", xp);
				Wire.Set(window, "_xpRect", xp.transform);
				Wire.Set(window, "_xpRectFrom", Rect(body, "XPFrom", 10, 10, 0, 200));
				Wire.Set(window, "_xpRectTo", Rect(body, "XPTo", 10, 10, 0, 600));
				Wire.Set(window, "_prizeRect", Rect(body, "Prize", 600, 300));
				Wire.Set(window, "_rematchRect", Rect(body, "Rematch", 400, 150, 0, -400));
				break;
			case UIWindowLevelUp _:
				foreach (var field in LevelUpRects) Wire.Set(window, field, Rect(body, field.TrimStart('_'), 200, 200));
				break;
			case UIWindowSettings _:
				// y = 300 - i % 3 * 150 gives 300, 150, 0 for the first three toggles and again
				// for the iOS three, which sit at the same spots.
				for (int i = 0; i < SettingsToggles.Length; i++) Wire.Set(window, SettingsToggles[i], Toggle(body, SettingsToggles[i].TrimStart('_'), 300 - i % 3 * 150));
				break;
		}
		// Windows stay inactive until opened; this is done after all the wiring.
		go.SetActive(false);
		return window;
	}

	static CustomToggle Toggle(GameObject parent, string name, float y)
	{
		var toggle = Part<CustomToggle>(parent, name, 160, 80, 300, y);
		var go = toggle.gameObject;
		Wire.Set(toggle, "_background", go.AddComponent<Image>());
		// The knob starts on the off mark, so IsOn reads the toggle as off.
		Wire.Set(toggle, "_knob", Rect(go, "Knob", 70, 70, -45));
		Wire.Set(toggle, "_offPositionRect", Rect(go, "Off", 1, 1, -45));
		Wire.Set(toggle, "_onPositionRect", Rect(go, "On", 1, 1, 45));
		Wire.Set(toggle, "_offColor", Color.gray);
		Wire.Set(toggle, "_onColor", Color.green);
		return toggle;
	}

	/// <summary>Search field and the recycled friend list: viewport, content, the three row templates and the row pool.</summary>
	static void BuildFriends(UIWindowFacebookFriends window, GameObject body)
	{
		window.DefaultItemColor = Color.white;
		window.OnlineItemColor = Color.green;
		var search = Part<TMP_InputField>(body, "Search", 800, 100, 0, 800);
		Wire.Set(window, "_inputField", search);
		// As the scene's event binding: the field's end of edit goes to the window's handler.
		search.onEndEdit.AddListener((UnityEngine.Events.UnityAction<string>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<string>), window, "OnSearchEndEdit"));
		var scroll = Part<ScrollRect>(body, "FriendScroll", 1000, 1400);
		scroll.viewport = Rect(scroll.gameObject, "Viewport", 1000, 1400);
		scroll.content = Rect(scroll.viewport.gameObject, "Content", 1000, 0);
		var list = scroll.content.gameObject.AddComponent<FriendRecycledList>();
		Wire.Set(list, "_padding", new RectOffset(0, 0, 20, 20));
		Wire.Set(list, "_spacing", 10);
		// The templates live under the content as mock-bound rows.
		Wire.Set(list, "_installedFriendPrefab", Row(scroll.content.gameObject, "InstalledFriend", 1000, 150).gameObject);
		Wire.Set(list, "_invitableFriendPrefab", Row(scroll.content.gameObject, "InvitableFriend", 1000, 150).gameObject);
		Wire.Set(list, "_dividerPrefab", Row(scroll.content.gameObject, "Divider", 1000, 80).gameObject);
		Wire.Set(list, "_pool", Node(body, "Pool").transform);
		Wire.Set(window, "_friendRecycledList", list);
	}

	/// <summary>Resources prefabs: the float text (a label) and the input-blocking wait overlay.</summary>
	static void RegisterPrefabs()
	{
		// Registered only once, like Prefabs.Register.
		if (Resources.Load<GameObject>("UIFloatText") != null) return;
		var text = EngineLoop.NewPrefab("UIFloatText");
		((RectTransform)text.AddComponent<RectTransform>()).sizeDelta = new Vector2(900, 150);
		Wire.Set(text.AddComponent<UIFloatText>(), "_label", text.AddComponent<TextMeshProUGUI>());
		Resources.Register("UIFloatText", text);

		var wait = EngineLoop.NewPrefab("UIWaitForCondition");
		var rect = (RectTransform)wait.AddComponent<RectTransform>();
		// The overlay stretches over its parent with a half-black fill.
		rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one; rect.sizeDelta = Vector2.zero;
		wait.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
		wait.AddComponent<UIWaitForCondition>();
		Resources.Register("UIWaitForCondition", wait);
	}

	// ---- printing ------------------------------------------------------------------------------

	static Dictionary<object, int> _rowIndex;
	static readonly HashSet<object> Listed = new HashSet<object>(ReferenceEqualityComparer.Instance);

	public static void Print()
	{
		var screens = UIScreenManager.instance;
		if (screens == null || screens.CurrentScreen == null) { Console.WriteLine("[ui] no screen yet"); return; }
		// The row index and the set of listed items are rebuilt on every Print.
		_rowIndex = RowIndex();
		Listed.Clear();
		Console.WriteLine("[ui] screen " + screens.CurrentScreen.Id);
		PrintView(screens.CurrentScreen.gameObject);
		// Only active windows print, in WindowTable order.
		foreach (var window in Windows.Where(w => w != null && w.gameObject.activeSelf))
		{
			Console.WriteLine("[ui] window " + window.Id + (window.IsStackable ? "" : " (not stacked)"));
			PrintView(window.gameObject);
		}
		foreach (var text in UnityEngine.Object.FindObjectsOfType<UIFloatText>())
			Console.WriteLine("[ui] float text \"" + text.GetComponent<TMP_Text>()?.text + "\"");
		if (UnityEngine.Object.FindObjectsOfType<UIWaitForCondition>().Length > 0)
			Console.WriteLine("[ui] wait overlay (input blocked)");
	}

	/// <summary>The bound values of every model on the view (the screen or window first), its pages and its click handlers.</summary>
	static void PrintView(GameObject view)
	{
		// The view's own model comes first and prints with no type prefix.
		foreach (var model in view.GetComponentsInChildren<ObservableBehaviour>())
		{
			string head = model.gameObject == view ? "" : model.GetType().Name + ": ";
			var simple = new List<string>();
			var lists = new List<string>();
			foreach (var (name, value) in Members(model))
			{
				// Strings are enumerable too, so they are excluded here to print as single values.
				if (value is IEnumerable items && !(value is string)) lists.AddRange(ListLines(name, items.Cast<object>().ToList()));
				else simple.Add(name + "=" + Safe(value));
			}
			Wrap("  " + head, simple);
			lists.ForEach(Console.WriteLine);
		}
		// Rows that no list member has printed: one entry per distinct data object, ordered by row
		// index, with unindexed rows treated as 0.
		var rows = view.GetComponentsInChildren<BindingContext>().Where(c => c.ContextMode == Mode.MockBinding && c.DataInstance != null
			&& !Listed.Contains(c.DataInstance)).Select(c => c.DataInstance).Distinct().OrderBy(o => _rowIndex.TryGetValue(o, out int i) ? i : 0).ToList();
		if (rows.Count > 0) ListLines("rows", rows).ToList().ForEach(Console.WriteLine);
		var toggles = view.GetComponentsInChildren<CustomToggle>().Select(t => t.name.Replace("Toggle", "") + (IsOn(t) ? " on" : " off")).ToList();
		Wrap("  toggles: ", toggles, " | ");
		foreach (var snap in view.GetComponentsInChildren<ScrollSnapRect>())
			Console.WriteLine("  page " + snap.GetPage() + " of " + snap.PageCount + "  (click ScrollSnapRect.SetPage N | NextScreen | PreviousScreen)");
		// Binding and engine UI behaviours are skipped, so only the game's own behaviours list
		// handlers.
		foreach (var behaviour in view.GetComponentsInChildren<MonoBehaviour>().Where(b => !(b is BindingBase || b is BindingContext || b is UIBehaviour)))
		{
			var handlers = Handlers(behaviour.GetType()).ToList();
			if (handlers.Count > 0) Wrap("  click " + behaviour.GetType().Name + ".", handlers, " | ");
		}
	}

	static bool IsOn(CustomToggle toggle)
	{
		Vector3 Pos(string field) => ((Transform)typeof(CustomToggle).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(toggle)).position;
		// The toggle counts as on when the knob is nearer the on mark than the off mark; a tie
		// reads as off.
		return (Pos("_knob") - Pos("_onPositionRect")).sqrMagnitude < (Pos("_knob") - Pos("_offPositionRect")).sqrMagnitude;
	}

	static void Wrap(string head, List<string> parts, string gap = "  ")
	{
		if (parts.Count == 0) return;
		var line = head + parts[0];
		foreach (var part in parts.Skip(1))
		{
			// Lines wrap at 120 characters with a six-space indent; a single part longer than that
			// still goes on a line of its own.
			if (line.Length + gap.Length + part.Length > 120) { Console.WriteLine(line); line = "      " + part; }
			else line += gap + part;
		}
		Console.WriteLine(line);
	}

	/// <summary>Public properties and fields a binder could show: declared below the engine and binding base types.</summary>
	static IEnumerable<(string, object)> Members(object model)
	{
		var stop = new[] { typeof(UIScreen), typeof(UIWindow), typeof(ObservableBehaviour), typeof(MonoBehaviour) };
		// The walk starts at the concrete type and stops before the engine and binding base types.
		for (var t = model.GetType(); t != null && !stop.Contains(t); t = t.BaseType)
		{
			var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			// Indexers are skipped because GetValue on them would need arguments.
			var members = t.GetProperties(flags).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).Select(p => ((MemberInfo)p, p.PropertyType))
				.Concat(t.GetFields(flags).Select(f => ((MemberInfo)f, f.FieldType)));
			foreach (var (member, type) in members)
			{
				// Components, delegates and colours are not shown.
				if (typeof(Component).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || type == typeof(Color)) continue;
				object value;
				// A throwing getter shows "!" and the name of the underlying exception, unwrapped
				// from reflection's invocation wrapper.
				try { value = member is PropertyInfo p ? p.GetValue(model) : ((FieldInfo)member).GetValue(model); }
				catch (Exception e) { value = "!" + (e.InnerException ?? e).GetType().Name; }
				// When the last sent value differs from what the getter returns, the sent value is
				// shown, marked "(sent)".
				if (Sent.TryGetValue((model, member.Name), out var sent) && !Equals(sent, value)) yield return (member.Name + "(sent)", sent);
				else yield return (member.Name, value);
			}
		}
	}

	static IEnumerable<string> ListLines(string name, List<object> items)
	{
		// Handlers come from the first item's type; a null first item gives no handlers.
		var type = items.FirstOrDefault()?.GetType();
		// Items shown here are recorded so PrintView's rows pass does not print them a second
		// time.
		Listed.UnionWith(items.Where(o => o != null));
		// Shop items and friends get one line each; any other list goes on a single line.
		bool rows = items.Any(o => o is BaseItem || o is FriendItem);
		var marked = items.Select(o => (_rowIndex.TryGetValue(o, out int i) ? "[" + i + "] " : "") + Safe(o)).ToList();
		if (rows) { yield return "  " + name + " (" + items.Count + "):"; foreach (var line in marked) yield return "    " + line; }
		else yield return "  " + name + " (" + items.Count + "): " + string.Join(" | ", marked);
		var handlers = type == null ? new List<string>() : Handlers(type).ToList();
		// The click hint appears only when at least one item has a row index.
		if (handlers.Count > 0 && items.Any(_rowIndex.ContainsKey)) yield return "    click " + type.Name + "[i]." + string.Join(" | ", handlers);
	}

	/// <summary>Where Commands' "click Type[i]" finds each list row's data: the i-th live target of that type.</summary>
	static Dictionary<object, int> RowIndex()
	{
		// Reference equality, so two data objects that compare equal still get separate indexes.
		var index = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		var counts = new Dictionary<string, int>();
		foreach (var context in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OfType<BindingContext>())
		{
			var data = context.DataInstance;
			// Components are skipped, which leaves out models bound to themselves.
			if (data == null || data is Component) continue;
			// Numbering is per short type name, so same-named types in different namespaces share
			// one count.
			counts.TryGetValue(data.GetType().Name, out int n);
			// A data object bound by several contexts keeps the first index it gets.
			index.TryAdd(data, n);
			counts[data.GetType().Name] = n + 1;
		}
		return index;
	}

	static readonly string[] MoreHandlers = { "OnSwitchBall", "OnWatchAd", "OnOpenDropDownPanel", "OnCloseDropDownPanel", "OnTestSpeechBubble" };

	/// <summary>Button handlers: public On...Click / On...Press (and a few others) taking at most one simple argument.</summary>
	static IEnumerable<string> Handlers(Type type) =>
		type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.Where(m => (m.Name.StartsWith("On") && (m.Name.EndsWith("Click") || m.Name.EndsWith("Press")) || MoreHandlers.Contains(m.Name))
				&& m.Name != "OnBackButtonPress" && m.GetParameters().Length <= 1 && m.GetParameters().All(p => Simple(p.ParameterType)))
			.Select(m => m.Name + string.Concat(m.GetParameters().Select(p => " " + ParamName(p))));

	static bool Simple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

	static string ParamName(ParameterInfo p)
	{
		var t = p.ParameterType;
		// Enums print their names joined as "A/B", bool prints "true/false", anything else its
		// lower-cased type name, e.g. "int32"; optional arguments go in brackets.
		string name = t.IsEnum ? string.Join("/", Enum.GetNames(t)) : t == typeof(bool) ? "true/false" : t.Name.ToLowerInvariant();
		return p.IsOptional ? "[" + name + "]" : name;
	}

	static string Safe(object o)
	{
		try { return Brief(o); }
		catch (Exception e) { return "!" + (e.InnerException ?? e).GetType().Name; }
	}

	static string Brief(object o)
	{
		switch (o)
		{
			case null: return "null";
			case string s: return "\"" + s + "\"";
			// Invariant culture with up to two decimals: 1.5f prints "1.5", 2f prints "2".
			case float f: return f.ToString("0.##", CultureInfo.InvariantCulture);
			// A destroyed Unity object compares equal to null through the overloaded operator, so
			// it prints "null".
			case UnityEngine.Object u: return u == null ? "null" : u.name;
			case UserProfile u:
				return "{" + u.DisplayName + " L" + u.Data?.Level + " coins " + u.Inventory?.SoftCurrency + " gems " + u.Inventory?.HardCurrency
					+ " ball " + u.Settings?.Ball + " avatar " + u.Settings?.Avatar + "}";
			case GameInfo g: return "{you " + Brief(g.LocalPlayer) + "; opponent " + Brief(g.OpponentPlayer) + "; prize " + g.Prize + "}";
			case PlayerInfo p: return p.Name + " L" + p.Level + " score " + p.Score + (p.HasTurn ? " (turn)" : "") + (p.IsWinner ? " (winner)" : "");
			case BaseItem i:
				return i.ItemId + " \"" + i.DisplayName + "\"" + (string.IsNullOrEmpty(i.PriceString) ? "" : " " + i.PriceString) + (i.Owned ? " owned" : "") + (i is SelectableItem sel && sel.Selected ? " selected" : "")
					+ (i.IsAvailable ? "" : " (cannot pay)") + (i.IsInTransaction ? " (buying)" : "");
			case FriendItem f: return f.Name + " L" + f.Level + (f.IsOnline ? " online" : "") + (f.Installed ? "" : " (invite" + (f.Invited ? "d)" : ")")) + (f.Installed && f.CanChallenge ? " can challenge" : "") + (f.Picture != null ? " picture" : "");
			case Arena a: return a.Id + " \"" + a.Name + "\" fee " + a.EntryFee + " prize " + a.Prize + (a.IsLevelLocked ? " locked until L" + a.UnlockLevel : "");
			case EmoticonButton e: return e.Text;
			case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
		var type = o.GetType();
		if (Simple(type) || o is TimeSpan || o is decimal) return Convert.ToString(o, CultureInfo.InvariantCulture);
		// The fallback is the first string-valued property among these names, and failing that the
		// type name.
		foreach (var name in new[] { "DisplayName", "Name", "Id", "ItemId" })
			if (type.GetProperty(name)?.GetValue(o) is string s) return s;
		return type.Name;
	}
}
