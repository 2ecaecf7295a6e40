/*
 * Relays timed cues to a CHookMode instance by changing its speed, switching its camera, or ending
 * or beginning it. The handlers are private and parameterless, so they are reached only by name,
 * as Unity animation events or SendMessage do. The order of speed changes comes from the caller's
 * timeline.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// 쿠키런 훅모드 카메라 연출용
//-----------------------------------------------------------------------------
public class CHookCameraEvent : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before any non-empty handler runs, since each one dereferences it without a
	/// null check.
	/// </summary>
	public	CHookMode		mHookMode;

	//-------------------------------------------------------------------------
	// 이벤트 함수
	//-------------------------------------------------------------------------
	void HookEvent01a()
	{
		JCore.JLog.Log( 2, "HookEvent01a" );
		mHookMode._SetSpeed( 1.0f );
	}
	
	void HookEvent01b()
	{
		JCore.JLog.Log( 2, "HookEvent01b" );
		// Slows to 0.1 between 01a and 01c, which both restore 1.0.
		mHookMode._SetSpeed( 0.1f );
	}
	
	void HookEvent01c()
	{
		JCore.JLog.Log( 2, "HookEvent01c" );
		mHookMode._SetSpeed( 1.0f );
	}
	
	void HookEvent01d()
	{
		JCore.JLog.Log( 2, "HookEvent01d" );
		mHookMode._SetCamera( 11 );
		mHookMode._SetSpeed( 1.0f );
	}

	void HookEvent02a()
	{
		mHookMode._SetSpeed( 1.0f );
	}
	
	void HookEvent02b()
	{
	
	}
	
	void HookEvent02c()
	{
		mHookMode._SetCamera( 0 );
	}

	void HookEvent05a()
	{
		mHookMode._SetSpeed( 1.0f );
	}
	
	void HookEvent05b()
	{
		mHookMode._SetSpeed( 0.5f );
	}
	
	void HookEvent05c()
	{
		mHookMode._SetSpeed( 1.0f );
	}
	
	void HookEvent05d()
	{
		mHookMode._SetSpeed( 1.0f );
		mHookMode._SetCamera( 0 );
	}

	void HookEvent10a()
	{
		mHookMode._SetSpeed( 0.8f );
	}
	
	void HookEvent10b()
	{
		// Slows to 0.3 after 10a's 0.8, and 10c and 10d return it to 1.0.
		mHookMode._SetSpeed( 0.3f );
	}
	
	void HookEvent10c()
	{
		mHookMode._SetSpeed( 1.0f );
	}
	
	void HookEvent10d()
	{
		mHookMode._SetSpeed( 1.0f );
		mHookMode._End();
	}

	void HookEvent11a()
	{
		mHookMode._SetSpeed( 1.0f );
	}

	void HookEvent11b()
	{
	
	}
	
	void HookEvent11c()
	{
		mHookMode.Begin();
		mHookMode._SetCamera( 2 );
	}
}
