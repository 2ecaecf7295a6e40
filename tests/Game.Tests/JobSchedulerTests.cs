/*
 * Checks CJobScheduler's callback timing by driving FixedUpdate with chosen time steps. One test
 * covers a one-shot callback registered with an argument; the other covers a looping callback with
 * a new-circle hook. Each callback is then unregistered, and each test builds its own scheduler,
 * so they share no state.
 */
using Xunit;

namespace Game.Tests
{
	public class JobSchedulerTests
	{
		[Fact]
		public void OneShotCallbackFiresOnceAfterItsDelayAndIsRemoved()
		{
			CJobScheduler scheduler = new CJobScheduler();
			int calls = 0;
			CallBackItem item = scheduler.RegisterCallback(100, () => calls++, false, "arg");
			scheduler.FixedUpdate(0.05f);
			Assert.Equal(0, calls);
			// The first step alone does not pass the delay of 100, but the two steps together do,
			// so the callback fires on this call.
			scheduler.FixedUpdate(0.06f);
			Assert.Equal(1, calls);
			Assert.Equal("arg", CJobScheduler.Args);
			Assert.True(item.isDone);
			scheduler.FixedUpdate(0.2f);
			Assert.Equal(1, calls);
			// Returns false because the fired one-shot item has already left the scheduler.
			Assert.False(scheduler.UnRegisterCallback(item));
		}

		[Fact]
		public void LoopingCallbackStartsANewCircleUntilUnregistered()
		{
			CJobScheduler scheduler = new CJobScheduler();
			int calls = 0;
			int circles = 0;
			CallBackItem item = scheduler.RegisterCallback(50, () => calls++, true);
			item.OnBeginNewCircle = () => circles++;
			for (int i = 0; i < 6; i++)
			{
				scheduler.FixedUpdate(0.03f);
			}
			// Six steps of 0.03 are expected to give two calls, and each call opens a new circle.
			Assert.Equal(2, calls);
			Assert.Equal(2, circles);
			Assert.True(scheduler.UnRegisterCallback(item));
			scheduler.FixedUpdate(0.1f);
			Assert.Equal(2, calls);
		}
	}
}
