/*
 * Tracks change notifications for entity data fields. A subclass calls OnPropertyChange, which
 * marks the object changed and passes the value to the emitter's EmitDelay under that field's key.
 * FixedUpdate calls FlushEmitDelay only when something changed since the last flush. Listeners
 * attach per field through RegisterOnDataChange.
 */
using System;
using System.Collections.Generic;
using JCore;
using MOBA;
using UnityEngine;

public class CEntityData
{
	private bool m_bIsDataChange;

	private JEventEmitter m_pEventEmitter = new JEventEmitter();

	/// <summary>
	/// The field enum is cast to byte to form the emitter key, so field values above 255 would wrap
	/// onto lower keys.
	/// </summary>
	public void RegisterOnDataChange(EEntityDataFields propertyName, Action<object> callback)
	{
		m_pEventEmitter.Register((byte)propertyName, callback);
	}

	public void UnRegisterOnDataChange(EEntityDataFields propertyName, Action<object> callback)
	{
		m_pEventEmitter.UnRegister((byte)propertyName, callback);
	}

	public virtual void FixedUpdate()
	{
		if (m_bIsDataChange)
		{
			// The flag is cleared before the flush, so a change raised from inside a callback sets
			// it again and is flushed on the next call.
			m_bIsDataChange = false;
			m_pEventEmitter.FlushEmitDelay();
		}
	}

	/// <summary>
	/// Returns a fresh empty map on every call; the method is virtual so subclasses can fill it.
	/// </summary>
	public virtual Dictionary<string, object> GetObjectCurrentValue()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		return dictionary;
	}

	public bool HasChange()
	{
		return m_bIsDataChange;
	}

	protected void OnPropertyChange(EEntityDataFields Name, object value)
	{
		m_bIsDataChange = true;
		m_pEventEmitter.EmitDelay((byte)Name, value);
	}
}
