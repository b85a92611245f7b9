// Stand-in for LitJson's JsonMapper: hands on to System.Text.Json (public fields, enums by name).
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LitJson {
	public static class JsonMapper {
		static readonly JsonSerializerOptions s_pOptions = new JsonSerializerOptions {
			IncludeFields = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			Converters = { new JsonStringEnumConverter() },
		};

		/// <summary>
		/// Reads an object of type T from JSON text
		/// </summary>
		public static T ToObject<T>(string json) {
			return JsonSerializer.Deserialize<T>(json, s_pOptions);
		}

		/// <summary>
		/// Writes an object as JSON text
		/// </summary>
		public static string ToJson(object obj) {
			return JsonSerializer.Serialize(obj, s_pOptions);
		}
	}
}
