/*
 * Ordered batch of CAction commands with a version byte, written to and read from Lidgren network
 * messages. The wire format is the version, the command count, then for each command its opcode,
 * argument length and argument bytes. The list owns its commands: Clear and Deserialize hand them
 * back to the CAction pool.
 */
using Lidgren.Network;
using MOBA;
using System.Collections.Generic;

public class CActionList
{
    public CActionList()
    {
        Commands = new List<CAction>();
        Version = 0;
    }

    public byte Version { get; private set; }
    public List<CAction> Commands { get; private set; }

    public void AddCommand(CAction cmd)
    {
        // Version runs from 0 to 250: an add at 250 gives 251, which is reset to 0.
        Version++;
        if (Version > 250)
            Version = 0;

        Commands.Add(cmd);
    }

    public void RemoveCommand(CAction cmd)
    {
        Commands.Remove(cmd);
    }

    public CAction GetLastCommand()
    {
        if (Commands.Count > 0)
            return Commands[Commands.Count - 1];

        return null;
    }

    public void Clear()
    {
        for (int nIndex = 0; nIndex < Commands.Count; nIndex++)
            CAction.Return(Commands[nIndex]);
        
        Commands.Clear();
    }

    public void Serialize(NetOutgoingMessage ms)
    {
        ms.Write(Version);
        ms.Write((byte)Commands.Count);

        for (int nIndex = 0; nIndex < Commands.Count; nIndex++)
        {
            ms.Write((byte)Commands[nIndex].OpCode);
            // DataLength is the command's Offset, so the byte count written depends on where each
            // command's cursor stands.
            ms.Write(Commands[nIndex].DataLength);
            for (int nN = 0; nN < Commands[nIndex].DataLength; ++nN)
            {
                ms.Write((byte)Commands[nIndex].Args[nN]);
            }
        }
    }

    public void Deserialize(NetIncomingMessage ms)
    {
        Version = ms.ReadByte();
        byte amount = ms.ReadByte();
        // Existing commands go back to the pool before the incoming ones are taken from it.
        Clear();

        for (int nIndex = 0; nIndex < amount; ++nIndex)
        {
            EAction opcode = (EAction)ms.ReadByte();
            byte argLength = ms.ReadByte();

            CAction pNewAction = CAction.Create(opcode);
            try
            {
                if (argLength > pNewAction.Args.Length)
                    throw new System.Exception("[CActionList] Argument length exceeds action buffer !");

                for (int nN = 0; nN < argLength; ++nN)
                {
                    byte data = ms.ReadByte();
                    // Writing through the action moves its Offset up to argLength; Offset is then
                    // set back to 0 so reads start at the front.
                    pNewAction.Write(data);
                }
            }
            catch
            {
                // The failing action goes back to the pool, while commands already added stay in
                // the list and the exception propagates.
                CAction.Return(pNewAction);
                throw;
            }
            pNewAction.Offset = 0;
            Commands.Add(pNewAction);
        }
    }

    public override string ToString()
    {
        return Version.ToString();
    }
}
