/*
 * Counts outgoing messages per header byte, along with their total, smallest and largest sizes in
 * bytes, while Enable is true. The statistics live in static dictionaries shared by every
 * instance, and each new instance replaces them, discarding earlier numbers. Sending is measured
 * by reading the message's first byte and then restoring its read position.
 */
using JCore;
using Lidgren.Network;
using System.Collections.Generic;

namespace JNetworkLayer
{
    public class NetworkProfilerCompoment : BaseCompoment
    {
        public class NetworkStatisticalData
        {
            public byte MessageHeader;
            public long Count;
            public long TotalSize;

            public long MaxSize;
            public long MinSize;

            public Dictionary<string, object> CustomData = new Dictionary<string, object>();

            public NetworkStatisticalData()
            {
                this.MessageHeader = 0;
                this.Count = 0;
                this.TotalSize = 0;
                this.MaxSize = 0;
                // Starts at 9999 so that the first recorded message smaller than that becomes the
                // minimum.
                this.MinSize = 9999;
            }

            public void SetTotal(long value)
            {
                this.TotalSize = value;
            }

            public void SetMax(long value)
            {
                this.MaxSize = value;
            }

            public void SetMin(long value)
            {
                this.MinSize = value;
            }
        }

        JBaseGameServer m_GameServer;

        public bool  Enable { get; set; }

        public NetworkProfilerCompoment(bool enable)
        {
            this.Enable = enable;
            NetworkProfilerCompoment.m_SendDataBase = new Dictionary<byte, NetworkProfilerCompoment.NetworkStatisticalData>();
            NetworkProfilerCompoment.m_RecieveDataBase = new Dictionary<byte, NetworkProfilerCompoment.NetworkStatisticalData>();
        }

        public static Dictionary<byte, NetworkStatisticalData> m_SendDataBase { get; private set; }
        public static Dictionary<byte, NetworkStatisticalData> m_RecieveDataBase { get; private set; }

        public void SetGameServer(JBaseGameServer server)
        {
            this.m_GameServer = server;
        }

        public override void HandleApplicationDataMessage(CommonMessageHeader header, NetIncomingMessage msg, string connectionID)
        {

        }

        /// <summary>
        /// The saved position is restored after reading the header byte, so the message goes out as
        /// it was handed in.
        /// </summary>
        public override void HandleSendMessage(NetOutgoingMessage msg)
        {
            if (!this.Enable)
            {
                return;
            }

            long backup = msg.Position;
            byte header = msg.ReadByte();
            this._ProcessSend(header, msg);
            msg.Position = backup;
        }

        /// <summary>
        /// Example: two messages with header 3, of 10 and 20 bytes, leave Count 2, TotalSize 30,
        /// MinSize 10 and MaxSize 20. A header's entry is created on its first message.
        /// </summary>
        private void _ProcessSend(byte header, NetOutgoingMessage msg)
        {
            if (!this.Enable)
            {
                return;
            }

            NetworkStatisticalData dataHeader;
            if (!NetworkProfilerCompoment.m_SendDataBase.ContainsKey(header))
            {
                NetworkProfilerCompoment.m_SendDataBase[header] = dataHeader = new NetworkStatisticalData();
                NetworkProfilerCompoment.m_SendDataBase[header].MessageHeader = header;
            }
            else
            {
                dataHeader = NetworkProfilerCompoment.m_SendDataBase[header];
            }

            dataHeader.Count++;
            dataHeader.SetTotal(dataHeader.TotalSize + msg.LengthBytes);

            if(dataHeader.MinSize > msg.LengthBytes)
            {
                dataHeader.SetMin(msg.LengthBytes);
            }

            if(dataHeader.MaxSize < msg.LengthBytes)
            {
                dataHeader.SetMax(msg.LengthBytes);
            }
        }
    }
}
