/*
 * Hooks the game into the JCore serialization layer. The constructor registers the instance as the
 * time delegate and as the external-type module, so property serialization calls back here for
 * Vector3, Vector2, Quaternion and CInputCommandList values. Each of these types has its own wire
 * form and a byte code from MappingExternalType, which ReadExternalType compares against.
 * FixedUpdate drives one simulation tick: it advances simulated time in single mode, then updates
 * entities before scheduled jobs.
 */
using System;
using UnityEngine;
using Lidgren.Network;
using JNetworkLayer;
using JCore;

public class CMOBA : JTimeDelegate, JExternalFunction
{
    public CMOBA()
    {
        //Game Config
        JSerializeProperties.m_TimeDelegate = this;
        JObjectState.m_ExternalModule = this;

        m_SimulateTime = 0;

        for (int i = 0; i < m_b32Temp.Length; i++)
        {
            m_b32Temp[i] = new JBitSet32();
        }
    }

    #region External Function
    private float m_SimulateTime;

    private int m_nIndex;    
    /// <summary>
    /// Scratch bitsets used in rotation: each Vector3 write or read moves m_nIndex on to the next
    /// of the eight slots.
    /// </summary>
    private JBitSet32[] m_b32Temp = new JBitSet32[8];

    public bool IsExternalTypeSupport(System.Type type)
    {
        if (type == typeof(Vector3) ||
            type == typeof(Vector2) ||
            type == typeof(Quaternion) ||
            type == typeof(CInputCommandList))
            return true;
        return false;
    }

    public void WriteExternalType(NetOutgoingMessage msg, System.Type type, object value)
    {
        if (type == typeof(Vector3))
        {
            m_nIndex++;
            int index = m_nIndex % m_b32Temp.Length;

            Vector3 v = (Vector3)value;
            // A Vector3 is packed into one 32-bit value. x and z are offset by 2000 and truncated
            // to whole units, and y is stored in half units clamped to 0..250. For example, (12.7,
            // 10.3, -5.2) packs as x 2012, z 1994 and y 20, and reads back as (12, 10, -6).
            m_b32Temp[index].SetValueOfBits(0, 11, (uint)(v.x + 2000));
            m_b32Temp[index].SetValueOfBits(24, 31, ((uint)(v.y > 125.0f ? 250.0f : (v.y < 0.0f ? 0.0f : v.y * 2.0f))));
            m_b32Temp[index].SetValueOfBits(12, 23, (uint)(v.z + 2000));
            // Written as a variable-length integer, so smaller packed values take fewer bytes.
            msg.WriteVariableUInt32(m_b32Temp[index].Value);
        }
        else if (type == typeof(Vector2))
        {
            Vector2 v = (Vector2)value;
            // Components travel as signed 16-bit tenths: 1.25 becomes 12 and reads back as 1.2.
            msg.Write((short)(v.x * 10));
            msg.Write((short)(v.y * 10));
        }
        else if (type == typeof(Quaternion))
        {
            // Only the yaw is kept, sent in tenths of a degree, so 90.5 degrees becomes 905.
            float angle = ((Quaternion)value).eulerAngles.y;
            msg.Write((ushort)(angle < 0 ? angle * 100 : angle * 10));
        }
        else if (type == typeof(CInputCommandList))
        {
            CInputCommandList CmdList = (CInputCommandList)value;
            CmdList.Serialize(msg);
        }
    }

    public object ReadExternalType(NetIncomingMessage ms, byte type, object CurrentValue)
    {
        if (type == MappingExternalType(typeof(Vector3)))
        {
            m_nIndex++;
            int index = m_nIndex % m_b32Temp.Length;

            m_b32Temp[index].Value = ms.ReadVariableUInt32();
            Vector3 v = Vector3.zero;
            v.x = m_b32Temp[index].GetValueOfBits(0, 11) - 2000f;
            v.y = m_b32Temp[index].GetValueOfBits(24, 31) * 0.5f;
            v.z = m_b32Temp[index].GetValueOfBits(12, 23) - 2000f;
            return v;
        }
        else if (type == MappingExternalType(typeof(Vector2)))
        {
            Vector2 v = (Vector2)CurrentValue;
            v.x = ms.ReadInt16() * 0.1f;
            v.y = ms.ReadInt16() * 0.1f;
            return v;
        }
        else if (type == MappingExternalType(typeof(Quaternion)))
        {            
            ushort angle = ms.ReadUInt16();
            // Values above 10000 are decoded as negative hundredths of a degree and all others as
            // tenths.
            return Quaternion.Euler(0, angle > 10000 ? angle * -0.01f : angle * 0.1f, 0);
        }
        else if (type == MappingExternalType(typeof(CInputCommandList)))
        {
            // When the current value is already a command list it is filled in place; otherwise a
            // new list is created.
            CInputCommandList OutList = null;
            if (CurrentValue is CInputCommandList)
                OutList = CurrentValue as CInputCommandList;

            if(OutList == null)
                OutList = new CInputCommandList();

            OutList.Deserialize(ms);
            return OutList;
        }
        return null;
    }

    /// <summary>
    /// Wire codes for the supported types. ReadExternalType receives one of these bytes, so reader
    /// and writer must use the same mapping.
    /// </summary>
    const int Vector3_Type = 12;
    const int Vector2_Type = 11;
    const int Quaternion_Type = 13;
    const int CInputCommandList_Type = 0;

    public byte MappingExternalType(System.Type type)
    {
        if (type == typeof(Vector3))
            return Vector3_Type;
        if (type == typeof(Vector2))
            return Vector2_Type;
        if (type == typeof(Quaternion))
            return Quaternion_Type;
        if (type == typeof(CInputCommandList))
            return CInputCommandList_Type;
        throw new System.Exception("MappingExternalType not support " + type);
    }
    #endregion

    /// <summary>
    /// Milliseconds of simulated time, advanced only while IsSingleMode is set.
    /// </summary>
    public float GetSimulateTime()
    {
        return m_SimulateTime;
    }

    #region Static Function.    
    private static object s_SingletonLock = new object();
    private static CMOBA s_Instance = null;
    public static CMOBA Instance
    {
        get
        {
            lock (s_SingletonLock)
            {
                if (s_Instance == null)
                {
                    s_Instance = new CMOBA();
                }
                return s_Instance;
            }
        }
    }
    public static void DestroyInstance()
    {
        s_Instance = null;
    }
    #endregion

    public bool IsSingleMode { get; set; }

    #region FixedUpdate
    /// <summary>
    /// Order matters here: entities update before the job scheduler, so callbacks due this tick see
    /// entity state that has already advanced.
    /// </summary>
    public void FixedUpdate(float dt)
    {
        if (IsSingleMode)
            m_SimulateTime += dt * 1000;

        CEntityManager.Instance.FixedUpdate(dt);
        CJobScheduler.Instance.FixedUpdate(dt);
    }

    void UpdatePathfindingObstacle()
    {
        PathFindBoard.RefreshBoard();
    }
    #endregion
}
