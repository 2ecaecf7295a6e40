/*
 * Queues auto-cast items and floating status texts for an entity and releases them over time.
 * LateUpdate has to be called repeatedly by the owner. Each call shows at most one queued status
 * text per delay period through CPoolerManager. It also spawns the notify particles of the front
 * auto-cast item while that item has some and none are live. GetAutoCastItem returns the live
 * particles to the pool and dequeues the front item, or returns a default None item when the queue
 * is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MOBA;

public class CAutoCastCompoment
{
	public CAutoCastCompoment( CEntity entity )
	{
		Entity = entity;
	}

	/// <summary>
	/// Auto-cast entry: a type, an animation state (-1 by default) and notify-particle entries
	/// written as two parts joined by '-'.
	/// </summary>
	public struct AutoCastItem
	{
		public EAutoCastType AutoCastType;
		public int AnimState;
		public List<string> NotifyParticle;

		public AutoCastItem( EAutoCastType type, int animState = -1, List<string> particle = null )
		{
			AutoCastType = type;
			AnimState = animState;
			NotifyParticle = new List<string>();
			NotifyParticle = particle;
		}

		/// <summary>
		/// False for a null or empty list.
		/// </summary>
		public bool HasNotifyParticle()
		{
			if( null == NotifyParticle )
			{
				return false;
			}

			if( NotifyParticle.Count <= 0 )
			{
				return false;
			}

			return true;
		}
	}
	
	/// <summary>
	/// Pending floating text. A null character means LateUpdate places it at targetPosition.
	/// </summary>
	public struct StatusText
    {
        public CCharacter character;
        public string id;
        public string value;
        public Color color;
        public string anim;
        public int size;
        public string font;
		public Vector3 targetPosition; 
    }
	
	/// <summary>
	/// Returned by GetAutoCastItem when the queue is empty.
	/// </summary>
	private AutoCastItem m_DefaultItem = new AutoCastItem( EAutoCastType.None );
	
	private Queue<AutoCastItem> m_AutoCastQueue = new Queue<AutoCastItem>();
	
    /// <summary>
    /// Particles spawned for the front auto-cast item. LateUpdate spawns them only while this list
    /// is empty, and GetAutoCastItem empties it.
    /// </summary>
    private List<GameObject> notifyParticleGO = new List<GameObject>();
	
	private Queue<StatusText> m_StatusTextQueue = new Queue<StatusText>();
	
    /// <summary>
    /// Countdown to the next status text. It starts at 0, so the first queued text shows on the
    /// next LateUpdate.
    /// </summary>
    private float m_StatusTextDelay;
	
    private float m_StatusTextDelayMax = CUGUIConfigs.STATUS_TEXT_DELAY_SECONDS;
	
	public CEntity Entity { get; set; }
	
	public void LateUpdate()
    {
        if (m_StatusTextQueue.Count > 0)
        {
            // Each call subtracts Time.fixedDeltaTime and shows a text once the countdown reaches
            // zero. For example, with a maximum of 0.5 and a step of 0.02, texts come out about
            // every 25 calls.
            m_StatusTextDelay -= Time.fixedDeltaTime;

            if (m_StatusTextDelay <= 0)
            {
                m_StatusTextDelay = m_StatusTextDelayMax;

                StatusText t = m_StatusTextQueue.Dequeue();
				if( null != t.character )
				{
                    CPoolerManager.Instance.UseUGUI_Text( t.character, t.id, t.value, t.color, t.size, t.anim, t.font );
				}
				else
				{
                	CPoolerManager.Instance.UseUGUI_Text( t.targetPosition, t.id, t.value, t.color, t.size, t.anim, t.font );
				}
            }
        }

        if (m_AutoCastQueue.Count > 0)
        {
            // Peek leaves the item queued. Only GetAutoCastItem removes it.
            AutoCastItem item = (AutoCastItem)m_AutoCastQueue.Peek();
            if (item.HasNotifyParticle() && notifyParticleGO.Count <= 0)
            {
                // spawn critical fx
                for (int iCon = 0; iCon < item.NotifyParticle.Count; iCon++)
                {
                    // Splits each entry on '-' and passes the first part and the parsed second
                    // part to UseParticle, so "Crit-2" gives "Crit" and 2. Entries with fewer than
                    // two parts are skipped, and a non-numeric second part makes int.Parse throw.
                    string[] notifyParticleEntry = item.NotifyParticle[iCon].Split('-');
                    if (notifyParticleEntry.Length >= 2)
                    {
                        GameObject goCriticalFX = CPoolerManager.Instance.UseParticle(Entity, notifyParticleEntry[0], int.Parse(notifyParticleEntry[1]) );
                        notifyParticleGO.Add(goCriticalFX);
                    }
                }
            }
        }
    }
	
	#region AutoCast
    public void AddAutoCastItem(EAutoCastType type, int animState, List<string> particle = null)
    {
        m_AutoCastQueue.Enqueue(new AutoCastItem(type, animState, particle));
    }

    /// <summary>
    /// Puts the new item at the front. It copies the queue, clears it, enqueues the new item and
    /// then re-enqueues the old items in their order.
    /// </summary>
    public void AddTopAutoCastItem(EAutoCastType type, int animState, List<string> particle = null)
    {
        AutoCastItem[] newItem = m_AutoCastQueue.ToArray();
        m_AutoCastQueue.Clear();
        
        m_AutoCastQueue.Enqueue(new AutoCastItem(type, animState, particle));

        for (int i = 0; i < newItem.Length; i++)
        {
            m_AutoCastQueue.Enqueue(newItem[i]);
        }
    }
	
    /// <summary>
    /// Particles spawned for the front item are returned to the pool before it is dequeued.
    /// </summary>
    public AutoCastItem GetAutoCastItem()
    {
        if (m_AutoCastQueue.Count > 0)
        {
            // remove critical fx
            for (int i = 0; i < notifyParticleGO.Count; i++)
            {
                CPoolerManager.Instance.ReturnParticle(notifyParticleGO[i]);
            }
            notifyParticleGO.Clear();

            return m_AutoCastQueue.Dequeue();
        }

        return m_DefaultItem;
    }
	
    /// <summary>
    /// Empties only the auto-cast queue. Status texts and live particles stay.
    /// </summary>
    public void Clear()
    {
        m_AutoCastQueue.Clear();
    }
	#endregion
	
    public void AddStatusText(CCharacter character, string id, string value, Color color, int size, string anim, string font)
    {
		StatusText newEntry = new StatusText();
		newEntry.character = character;
		newEntry.id = id;
		newEntry.value = value;
		newEntry.color = color;
		newEntry.size = size;
		newEntry.anim = anim;
		newEntry.font = font;
		m_StatusTextQueue.Enqueue(newEntry );
    }

    /// <summary>
    /// Position overload. The character stays null, so LateUpdate uses targetPosition.
    /// </summary>
    public void AddStatusText(Vector3 position, string id, string value, Color color, int size, string anim, string font)
    {
		StatusText newEntry = new StatusText();
		newEntry.character = null;
		newEntry.id = id;
		newEntry.value = value;
		newEntry.color = color;
		newEntry.size = size;
		newEntry.anim = anim;
		newEntry.font = font;
		newEntry.targetPosition = position;
		m_StatusTextQueue.Enqueue(newEntry );
	}
}
