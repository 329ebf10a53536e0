// Stand-in for Boomlagoon JSON: the parse and getters that the game calls, handed on to System.Text.Json.
using System.Linq;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public class JSONObject
	{
		private JsonElement mElement;

		/// <summary>null when pText is not a JSON object.</summary>
		public static JSONObject Parse(string pText)
		{
			try
			{
				JsonElement element = JsonDocument.Parse(pText).RootElement;
				return element.ValueKind == JsonValueKind.Object ? new JSONObject { mElement = element } : null;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private JsonElement? Get(string pKey, JsonValueKind pKind)
		{
			JsonElement value;
			return mElement.TryGetProperty(pKey, out value) && value.ValueKind == pKind ? value : null;
		}

		public string GetString(string pKey)
		{
			return Get(pKey, JsonValueKind.String)?.GetString();
		}

		public double? GetNumber(string pKey)
		{
			return Get(pKey, JsonValueKind.Number)?.GetDouble();
		}

		/// <summary>The objects of the array under pKey; null when there is no array.</summary>
		public JSONObject[] GetArray(string pKey)
		{
			return Get(pKey, JsonValueKind.Array)?.EnumerateArray().Select(e => e.ValueKind == JsonValueKind.Object ? new JSONObject { mElement = e } : null).ToArray();
		}
	}
}
