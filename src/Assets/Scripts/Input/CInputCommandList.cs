/*
 * Serializes the commands as a version byte and a count byte. Each command follows as its opcode
 * byte, its length byte and that many argument bytes. Deserialize reads the same layout back and
 * replaces the list.
 */
using System.Collections.Generic;
using Lidgren.Network;
using MOBA;

/// <summary>
/// The commands of one input entity since the last send; CMOBA packs it as an external type of
/// JObjectState and the multiplayer client sends it to the server (CMultiMode.OnClientInput).
/// </summary>
public class CInputCommandList
{
	public CInputCommandList()
	{
		Commands = new List<CInputCommand>();
		Version = 0;
	}

	public byte Version { get; private set; }
	public List<CInputCommand> Commands { get; private set; }

	public void AddCommand(CInputCommand cmd)
	{
		// Version runs 0 to 250 and wraps: at 250, the next add gives 251, which resets it to 0,
		// so it always fits a byte.
		Version++;
		if (Version > 250)
			Version = 0;

		Commands.Add(cmd);
	}

	public void RemoveCommand(CInputCommand cmd)
	{
		Commands.Remove(cmd);
	}

	public CInputCommand GetLastCommand()
	{
		if (Commands.Count > 0)
			return Commands[Commands.Count - 1];

		return null;
	}

	public void Clear()
	{
		Commands.Clear();
	}

	public void Serialize(NetOutgoingMessage ms)
	{
		ms.Write(Version);
		ms.Write((byte)Commands.Count);

		for (int nIndex = 0; nIndex < Commands.Count; nIndex++)
		{
			CInputCommand cmd = Commands[nIndex];
			ms.Write((byte)cmd.OpCode);
			// Only the DataLength bytes written are sent, not the whole 64-byte argument buffer.
			ms.Write(cmd.DataLength);
			for (int nN = 0; nN < cmd.DataLength; ++nN)
			{
				ms.Write(cmd.Args[nN]);
			}
		}
	}

	public void Deserialize(NetIncomingMessage ms)
	{
		Version = ms.ReadByte();
		byte amount = ms.ReadByte();
		// Cleared after reading the header, so the incoming commands replace the old ones instead
		// of adding to them.
		Clear();

		for (int nIndex = 0; nIndex < amount; ++nIndex)
		{
			EInputCommand opcode = (EInputCommand)ms.ReadByte();
			byte argLength = ms.ReadByte();

			CInputCommand pNewCommand = new CInputCommand(opcode);
			// Checked before copying, so a length over the buffer size throws instead of writing
			// past it.
			if (argLength > pNewCommand.Args.Length)
				throw new System.Exception("[CInputCommandList] Argument length exceeds command buffer !");

			for (int nN = 0; nN < argLength; ++nN)
			{
				pNewCommand.Write(ms.ReadByte());
			}
			// Write moved Offset to the end and set DataLength to argLength; rewinding lets the
			// reader start at the first argument.
			pNewCommand.Offset = 0;
			Commands.Add(pNewCommand);
		}
	}

	public override string ToString()
	{
		return Version.ToString();
	}
}
