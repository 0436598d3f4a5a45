// Replacement for JsonFx.Json (not the library): JsonReader and JsonWriter as Mantra calls them, handing on to
// System.Text.Json. Objects become Dictionary<string, object>, arrays object[], numbers int where they fit,
// else long, else double; into a class, members by name (any case).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		readonly string input;

		public JsonReader (string input) { this.input = input; }

		public T Deserialize<T> () { return Deserialize<T> (input); }

		public static T Deserialize<T> (string value)
		{
			using (var document = JsonDocument.Parse (value))
			{
				return (T) Convert (document.RootElement, typeof (T));
			}
		}

		static object Plain (JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject ().ToDictionary (p => p.Name, p => Plain (p.Value));
				case JsonValueKind.Array: return e.EnumerateArray ().Select (Plain).ToArray ();
				case JsonValueKind.String: return e.GetString ();
				case JsonValueKind.Number:
					if (e.TryGetInt32 (out int i)) return i;
					if (e.TryGetInt64 (out long l)) return l;
					return e.GetDouble ();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		static object Convert (JsonElement e, Type type)
		{
			if (type == typeof (object) || type == typeof (Array) || type == typeof (Dictionary<string, object>) || type == typeof (object[])) return Plain (e);
			if (type == typeof (string)) return e.ValueKind == JsonValueKind.String ? e.GetString () : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText ();
			if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance (type) : null;
			if (type.IsPrimitive || type == typeof (decimal)) return System.Convert.ChangeType (e.ValueKind == JsonValueKind.String ? (object) e.GetString () : Plain (e), type);
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof (Dictionary<,>))
			{
				var dict = (IDictionary) Activator.CreateInstance (type);
				foreach (var p in e.EnumerateObject ()) dict[p.Name] = Convert (p.Value, type.GetGenericArguments ()[1]);
				return dict;
			}
			object result = Activator.CreateInstance (type);
			foreach (var p in e.EnumerateObject ())
			{
				var property = type.GetProperty (p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (property != null && property.CanWrite) property.SetValue (result, Convert (p.Value, property.PropertyType));
				var field = type.GetField (p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (field != null) field.SetValue (result, Convert (p.Value, field.FieldType));
			}
			return result;
		}
	}

	public class JsonWriter
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string Serialize (object value) { return JsonSerializer.Serialize (value, value?.GetType () ?? typeof (object), options); }
	}
}
