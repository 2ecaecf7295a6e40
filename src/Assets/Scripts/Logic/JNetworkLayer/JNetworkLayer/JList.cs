/*
 * Keeps a list whose changes are recorded as a log of add, remove and edit revisions, so that only
 * the changes are sent over the network. JCollectionBase holds the log and the ReadOnly and Enable
 * switches. JList<T> stores the values and appends a revision on each change. Its Serialize writes
 * the log and then clears it, and its Deserialize replays a received log onto its own list. Values
 * are written and read through JObjectState, using T as the type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JNetworkLayer;
using Lidgren.Network;
using System;

public class JCollectionBase
{
	/// <summary>
	/// Written as one byte in Serialize, so the order of these members is part of the wire format.
	/// </summary>
	protected enum RevisionOpCode
	{
		Add,
		Remove,
		Edit
    }

	/// <summary>
	/// Index is a byte, so revisions can only address positions 0 to 255.
	/// </summary>
	protected struct Revision
	{
		public RevisionOpCode OpCode;
		public byte Index;
		public object Data;

		public Revision( RevisionOpCode opCode, byte index, object data )
		{
			this.OpCode	= opCode;
			this.Index	= index;
			this.Data	= data;
		}
	}

	public string Name { get; private set; }

	public bool ReadOnly
	{
		get { return this.m_readOnly; }
		set {
			// Turning ReadOnly on drops pending changes, which in JList clears the change log, so
			// they are never sent.
			var oldHasChange = this.HasChange;
			this.m_readOnly = value;
            if ( this.m_readOnly && oldHasChange )
				this.HasChange = false;
		}
	}

    public bool Enable
    {
        get { return this.m_enable; }
        set
        {
            var oldHasChange = this.HasChange;
            this.m_enable = value;
            // Disabling likewise drops pending changes.
            if (!this.m_enable && oldHasChange )
                this.HasChange = false;
        }
    }

	protected List<Revision> m_ChangeLog = new List<Revision>();
	private bool m_readOnly;
    private bool m_enable;


	public JCollectionBase( string name )
	{
		this.Name = name;
		this.ReadOnly = false;
        this.Enable = true;
	}

	public virtual void Add( object data ) { }

	public virtual void Remove( object data ) { }

	public virtual void Remove( byte index ) { }

	public virtual void Set( byte index, object value ) { }

	public virtual object Get( byte index ) { return null; }

	public virtual void Serialize( NetOutgoingMessage ms )
	{
		// Called by overrides after they write, so each change is serialized only once.
		m_ChangeLog.Clear();
	}

	public virtual void Deserialize( NetIncomingMessage ms, bool isApplyValue = true )
	{ }

	public virtual bool HasChange
	{
		get { return false; }
		protected set { }
	}

	public virtual byte Count()
	{ return 0; }
}

public class JList<T> : JCollectionBase
{
	List< T >	m_Data;
	/// <summary>
	/// Cast to a byte, so it equals the element count modulo 256.
	/// </summary>
	byte		m_Count;


	public JList( string name )
		: base( name )
	{
		m_Data = new List<T>();
		m_Count = 0;
	}

	public override void Add( object data )
	{
		// The value is converted to T, for example an int passed to a JList<long> becomes a long;
		// a value that cannot convert throws before anything is stored.
		T converted = (T) System.Convert.ChangeType( data, typeof( T ) );
		m_Data.Add( converted );
		m_Count = (byte)m_Data.Count;
		// Add always logs index 0; receivers append the value to the end instead.
		this.m_ChangeLog.Add( new Revision( RevisionOpCode.Add, 0, converted ) );
	}

	public override void Remove( byte index )
	{
		m_Data.RemoveAt( index );
		m_Count = (byte)m_Data.Count;
		// The removed value is not kept; default(T) is logged so Serialize still writes a value of
		// type T.
		this.m_ChangeLog.Add( new Revision( RevisionOpCode.Remove, index, default(T) ) );
	}

	public override void Remove( object value )
	{
		// Only the first matching element is removed; a missing value gives -1 and nothing
		// happens.
		int i = m_Data.IndexOf((T)value);
		if (i >= 0 && i < m_Data.Count)
		{
			Remove((byte)i);
		}
	}

	public override void Set( byte index, object value )
	{
		T converted = (T) System.Convert.ChangeType( value, typeof( T ) );
		m_Data[ index ] = converted;
		// Logs the value as passed in, not the converted one.
		this.m_ChangeLog.Add( new Revision( RevisionOpCode.Edit, index, value ) );
	}

	public override object Get( byte index )
	{
		return m_Data[ index ];
	}

	public T this[ byte key ]
	{
		get { return this.m_Data[ key ]; }
		// Assigning through the indexer goes through Set, so the edit is logged.
		set { Set( key, value ); }
	}

	public override bool HasChange
	{
		get
		{
			// A read-only or disabled list never reports changes, whatever the log holds.
			if ( this.ReadOnly )
				return false;

            if (!this.Enable)
                return false;

            return this.m_ChangeLog.Count > 0;
		}

		protected set
		{
			// Only false has an effect: it discards the log.
			if ( !value )
				this.m_ChangeLog.Clear();
		}
	}
	
	public override void Serialize ( NetOutgoingMessage ms )
	{
		// Layout: a one-byte count, then for each revision a one-byte op code, a one-byte index
		// and the value.
		ms.Write( (byte) this.m_ChangeLog.Count );
		for ( int i = 0; i < this.m_ChangeLog.Count; ++i )
		{
			ms.Write( (byte)this.m_ChangeLog[ i ].OpCode );
			ms.Write( this.m_ChangeLog[ i ].Index );
			JObjectState._Write( ms, typeof( T ), this.m_ChangeLog[ i ].Data );
		}
		
		base.Serialize( ms );
	}

	public override void Deserialize ( NetIncomingMessage ms, bool isApplyValue = true )
	{
		// Revisions applied here are not added to m_ChangeLog, so they are not sent out again.
		ushort changeCount = ms.ReadByte();
		for ( int i = 0; i < changeCount; ++i )
		{
			JCollectionBase.RevisionOpCode opCode = (JCollectionBase.RevisionOpCode) ms.ReadByte();
			switch ( opCode )
			{
				case JCollectionBase.RevisionOpCode.Add:
				{
					byte index = ms.ReadByte();
					object value = JObjectState._Read( ms, typeof (T), this.m_Data );
					if ( isApplyValue )
					{
						// The logged index is ignored and the value is appended.
						this.m_Data.Add( (T)value );
						this.m_Count = (byte)m_Data.Count;
					}
				}
					break;
				case JCollectionBase.RevisionOpCode.Remove:
				{
					byte index = ms.ReadByte();
					object data = JObjectState._Read( ms, typeof( T ), this.m_Data );
					if ( isApplyValue )
					{
						// An out-of-range index throws here; the break in the catch leaves only
						// the switch, so the next revision is still read.
						try
						{
							this.m_Data.RemoveAt( index );
							m_Count = (byte)m_Data.Count;
						}
						catch ( Exception e )
						{
							break;
						}
					}
				}
					break;
				case JCollectionBase.RevisionOpCode.Edit:
				{
					byte index = ms.ReadByte();
					object value = JObjectState._Read( ms, typeof( T ), this.m_Data );
					if ( isApplyValue )
					{
						try
						{
							this.m_Data[ index ] = (T)value;
						}
						catch ( Exception e )
						{
							break;
						}
					}
				}
					break;
			}

		}
	}
	
	public override byte Count()
	{
		return m_Count;
	}

	public override string ToString ()
	{
		StringBuilder r = new StringBuilder();
		for ( int i = 0; i < this.m_Data.Count; ++i )
		{
			// Each element is followed by ", ", including the last: elements 1 and 2 give "1, 2,
			// ".
			r.Append(this.m_Data[i]);
			r.Append(", ");
		}
		return r.ToString();
	}

}
