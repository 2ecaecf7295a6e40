/*
 * Requests the GAME_CONFIG online config. On success it creates JServerConfig.Instance if missing,
 * deserializes the JSON string under "d" and loads it; a failed response changes nothing.
 */
using System.Collections.Generic;
using JClientV2;
using JCore;
using JCore.MiniJSON;

public class JGameManager
{
    public JGameManager()
    {
        
    }

    public void Refresh()
    {
        JServerManager.Instance.GetOnlineConfig("GAME_CONFIG", OnOnlineConfigComplete);
    }

    private void OnOnlineConfigComplete(JClientV2.JResponse response)
    {
        if (response.IsSuccess())
        {
            if (JServerConfig.Instance == null)
                (new JServerConfig()).CreateInstance();

            Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(response.DecodeDataAsDic()["d"].ToString());
            JServerConfig.Instance.LoadJSON(data);
        }
    }
}
