// Stand-in for SimpleJSON's JSONClass (a JSON object, global namespace as the game names it), handed on to Newtonsoft's JObject.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONClass
{
	readonly JObject m_object = new JObject();

	public string this[string key]
	{
		set { m_object[key] = value; }
	}

	public override string ToString()
	{
		return m_object.ToString(Formatting.None);
	}
}
