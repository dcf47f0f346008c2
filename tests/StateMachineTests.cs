using System.Collections.Generic;
using UnityEngine;
using Xunit;

// sysStateMachine as the screens use it: a view pushed on sysViewController walks init -> load -> idle -> open -> main
// and, when popped, main -> close -> idle; each step is a request made in one frame and taken in the next.
public class StateMachineTests
{
	// A view like the game's own: it overrides the state handlers and records when they run.
	class RecordingView : sysViewBase
	{
		public readonly List<string> log = new List<string>();
		public int frame;
		public bool resetOnBegin = true, keptOnEnd = true;

		public RecordingView() : base("state_test") { }

		void Begin(string name, sysStateMachine s)
		{
			log.Add(frame + " begin " + name);
			resetOnBegin &= s.proc == 0 && s.time == 0f && s.frameCount == 0;
		}
		void End(string name, sysStateMachine s)
		{
			log.Add(frame + " end " + name);
			keptOnEnd &= s.proc == 7 && s.time > 0f;
		}

		protected override void StateLoad_Begin(sysStateMachine s) { Begin("load", s); }
		protected override void StateLoad_End(sysStateMachine s) { End("load", s); }
		protected override void StateIdle_Begin(sysStateMachine s) { Begin("idle", s); }
		protected override void StateIdle_End(sysStateMachine s) { End("idle", s); }
		protected override void StateOpen_Begin(sysStateMachine s) { Begin("open", s); }
		protected override void StateOpen_End(sysStateMachine s) { End("open", s); base.StateOpen_End(s); }
		protected override void StateMain_Begin(sysStateMachine s) { Begin("main", s); base.StateMain_Begin(s); }
		protected override void StateMain_End(sysStateMachine s) { End("main", s); base.StateMain_End(s); }
		protected override void StateClose_Begin(sysStateMachine s) { Begin("close", s); }
		protected override void StateClose_End(sysStateMachine s) { End("close", s); base.StateClose_End(s); }
	}

	[Fact]
	public void ViewChainEndsOldStateBeforeBeginningNextOneFrameAfterRequest()
	{
		EngineHost.Reset();
		sysViewController controller = new sysViewController();
		controller.Initialize();
		RecordingView view = new RecordingView();
		Assert.True(controller.Push("state_test", view));

		System.Action run = () =>
		{
			view.frame++;
			EngineHost.Frame(1f / 30f);
			controller.Update();
			view.state.proc = 7;	// a state's own step counter, as the handlers advance it
		};
		for (int i = 0; i < 6; i++) run();
		Assert.True(view.isOpened);
		Assert.True(view.isInput);

		controller.Pop();
		for (int i = 0; i < 2; i++) run();
		controller.Release();

		Assert.Equal(new[]
		{
			"2 begin load", "3 end load", "3 begin idle", "4 end idle", "4 begin open", "5 end open", "5 begin main",
			"7 end main", "7 begin close", "8 end close", "8 begin idle",
		}, view.log);
		Assert.True(view.resetOnBegin, "proc, time and frameCount start from 0 in every new state");
		Assert.True(view.keptOnEnd, "the old state's proc and time are still there when its end runs");
		Assert.False(view.isInput);
		Assert.True(view.isClosed);
	}
}
