using UnityEngine;
using Xunit;

// The game's own NGUI code on the NGUI stand-in.
public class UiTests
{
	enum TouchEvent { OK, MAX }

	// A view that listens for one button, set up like the game's views (touchEvent.Initialize + SetProcess).
	class ButtonView : sysViewBase
	{
		public GameObject sender;
		public ButtonView() : base("ui_test") { }
		public override void Initialize(sysViewController controller)
		{
			base.Initialize(controller);
			touchEvent.Initialize((int)TouchEvent.MAX);
			touchEvent.SetProcess(0, TouchEvent.OK, msg => { sender = msg.GetFieldGameObject("sender"); return true; });
		}
	}

	// Every button works this way: BindButtonToEvent puts a UIButtonViewMessage on it, a tap sends "view id@event"
	// to the "view" group, and the view runs the event in its event update once it takes input.
	[Fact]
	public void TappedButtonReachesTheViewEvent()
	{
		EngineHost.Reset();
		sysViewController controller = new sysViewController();
		controller.Initialize();
		controller.eventPause = false;
		ButtonView view = new ButtonView();
		controller.Push("ui_test", view);
		for (int i = 0; i < 10 && !view.isInput; i++) { EngineHost.Frame(1f / 30f); controller.Update(); }
		Assert.True(view.isInput);

		GameObject root = new GameObject("Window");
		GameObject button = new GameObject("OkButton");
		button.transform.parent = root.transform;
		button.AddComponent<UIButton>();
		appUIButtonContainer buttons = new appUIButtonContainer();
		buttons.Initialize(view.GetId(), root);
		Assert.NotNull(buttons.BindButtonToEvent("OkButton", TouchEvent.OK));

		UICamera.Tap(button);
		Assert.Null(view.sender);
		controller.UpdateEvent();
		Assert.Same(button, view.sender);
		controller.Release();
	}

	// The tap effect (appUITouchPos) has no close tween: its Open closes it at once, and that close frees it for the UI
	// root's pool (isRelease), which takes it back on its next update.
	[Fact]
	public void TapEffectClosedWithoutATweenIsFreed()
	{
		EngineHost.Reset();
		GameObject root = new GameObject("UI Root");
		new GameObject("Anchor3D").transform.parent = root.transform;
		root.AddComponent<appUIRootContainer>();
		appUITouchPos tap = new GameObject(appUITouchPos.key).AddComponent<appUITouchPos>();   // its Awake opens it
		Assert.True(tap.isRelease);
	}

	// The unit panel (appUiHomeCharaInfo, the home's Unit_Status) set up by a unit id: an id the player has no unit of hides
	// it, and the next id, the player's unit, shows it again.
	[Fact]
	public void UnitPanelHiddenForAnUnknownUnitShowsAgainForAKnownOne()
	{
		TestUtil.ResetEngine();
		appNetworkElement.DataChara[] units = appPlayerPrefs.charaDatas;
		appPlayerPrefs.charaDatas = new[] { new appNetworkElement.DataChara { id = 1001, char_id = 10100101, level = 1 } };
		GameObject panel = new GameObject("Unit_Status");
		appUiHomeCharaInfo info = new appUiHomeCharaInfo(panel);
		info.Setup(1002L);
		Assert.False(panel.activeSelf);
		info.Setup(1001L);
		appPlayerPrefs.charaDatas = units;
		Assert.True(panel.activeSelf);
	}
}
