using System.Collections.Generic;

namespace JBehaviorTree.CommonData
{
	/// <summary>
	/// The data of a behaviour tree as it is saved in its config file.
	/// </summary>
	public class IOData
	{
		/// <summary>
		/// One saved node: {"ID": 1, "Type": "Sequence", "Name": "...", "Children": [2, 3], "Params": {...}}.
		/// Type is a composite (Selector, Sequence), a decorator (Inverter, Succeeder, RepeatUntilFail),
		/// or a leaf (Action, Condition) whose Name is the key of its function in the action or condition map.
		/// </summary>
		public class Node
		{
			public int ID;
			public string Type = string.Empty;
			public string Name = string.Empty;
			public List<int> Children = new List<int>();
			public Dictionary<string, object> Params = new Dictionary<string, object>();

			public void LoadJSON(Dictionary<string, object> data)
			{
				if (data.ContainsKey("ID"))
				{
					ID = int.Parse(data["ID"].ToString());
				}
				if (data.ContainsKey("Type"))
				{
					Type = data["Type"].ToString();
				}
				if (data.ContainsKey("Name"))
				{
					Name = data["Name"].ToString();
				}

				Children.Clear();
				if (data.ContainsKey("Children"))
				{
					List<object> children = (List<object>)data["Children"];
					for (int i = 0; i < children.Count; i++)
					{
						Children.Add(int.Parse(children[i].ToString()));
					}
				}

				Params.Clear();
				if (data.ContainsKey("Params"))
				{
					Dictionary<string, object> parameters = (Dictionary<string, object>)data["Params"];
					foreach (KeyValuePair<string, object> pair in parameters)
					{
						Params[pair.Key] = pair.Value;
					}
				}
			}
		}
	}
}
