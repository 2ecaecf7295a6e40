/// <summary>
/// PVP matching: where the game server of a matched room runs.
/// </summary>
public class JPVPMatching
{
	public class RoomInfo
	{
		public string IP
		{
			get;
			set;
		}

		public int Port
		{
			get;
			set;
		}
	}
}
