// Stand-in for MiniJSON (the namespaced copy and the global-namespace copy the game also calls): JSON text to
// Dictionary<string, object> / List<object> / string / long / double / bool / null and back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	public static class Json
	{
		// the escape letters and the characters they stand for
		const string EscapeCodes = "\"\\bfnrt", Escaped = "\"\\\b\f\n\r\t";

		/// <summary>The parsed value, or null when the text is not JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			var parser = new Parser(json);
			try
			{
				object value = parser.Value();
				parser.SkipSpace();
				// Text that goes on past the first value, other than whitespace, gives null in
				// this stub. MiniJSON differs: its parser returns the first value and ignores the
				// rest of the text.
				return parser.AtEnd ? value : null;
			}
			catch (FormatException) { return null; }
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		sealed class Parser
		{
			readonly string s;
			int i;

			public Parser(string json) { s = json; }
			public bool AtEnd => i >= s.Length;

			public void SkipSpace() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

			char Next()
			{
				SkipSpace();
				if (AtEnd) throw new FormatException();
				return s[i];
			}

			void Expect(char c)
			{
				if (Next() != c) throw new FormatException();
				i++;
			}

			public object Value()
			{
				char c = Next();
				switch (c)
				{
					case '{':
						i++;
						var dict = new Dictionary<string, object>();
						if (Next() == '}') { i++; return dict; }
						while (true)
						{
							if (Next() != '"') throw new FormatException();
							string key = String();
							Expect(':');
							dict[key] = Value();
							if (Next() == ',') { i++; continue; }
							Expect('}');
							return dict;
						}
					case '[':
						i++;
						var list = new List<object>();
						if (Next() == ']') { i++; return list; }
						while (true)
						{
							list.Add(Value());
							if (Next() == ',') { i++; continue; }
							Expect(']');
							return list;
						}
					case '"':
						return String();
				}
				int start = i;
				while (i < s.Length && "{}[],:\" \t\r\n".IndexOf(s[i]) < 0) i++;
				string word = s.Substring(start, i - start);
				switch (word)
				{
					case "true": return true;
					case "false": return false;
					case "null": return null;
				}
				if (word.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l)) return l;
				if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
				throw new FormatException();
			}

			string String()
			{
				i++;
				var sb = new StringBuilder();
				while (true)
				{
					if (AtEnd) throw new FormatException();
					char c = s[i++];
					if (c == '"') return sb.ToString();
					if (c != '\\') { sb.Append(c); continue; }
					if (AtEnd) throw new FormatException();
					c = s[i++];
					int e = EscapeCodes.IndexOf(c);
					if (c == 'u')
					{
						if (i + 4 > s.Length) throw new FormatException();
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
						i += 4;
					}
					else sb.Append(e >= 0 ? Escaped[e] : c);
				}
			}
		}

		static void Write(StringBuilder sb, object value)
		{
			switch (value)
			{
				case null: sb.Append("null"); break;
				case string str: WriteString(sb, str); break;
				case char c: WriteString(sb, c.ToString()); break;
				case bool b: sb.Append(b ? "true" : "false"); break;
				case IDictionary dict:
					sb.Append('{');
					bool first = true;
					foreach (DictionaryEntry e in dict)
					{
						if (!first) sb.Append(',');
						first = false;
						WriteString(sb, e.Key.ToString());
						sb.Append(':');
						Write(sb, e.Value);
					}
					sb.Append('}');
					break;
				case IList list:
					sb.Append('[');
					for (int n = 0; n < list.Count; n++)
					{
						if (n > 0) sb.Append(',');
						Write(sb, list[n]);
					}
					sb.Append(']');
					break;
				case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
				case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
				case int _: case uint _: case long _: case ulong _: case short _: case ushort _: case byte _: case sbyte _: case decimal _:
					sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
				default: WriteString(sb, value.ToString()); break;
			}
		}

		static void WriteString(StringBuilder sb, string str)
		{
			sb.Append('"');
			foreach (char c in str)
			{
				int e = Escaped.IndexOf(c);
				if (e >= 0) sb.Append('\\').Append(EscapeCodes[e]);
				else if (c < 32 || c > 126) sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			}
			sb.Append('"');
		}
	}
}

/// <summary>The global-namespace copy of MiniJSON that most files call.</summary>
public static class Json
{
	public static object Deserialize(string json) => MiniJSON.Json.Deserialize(json);
	public static string Serialize(object obj) => MiniJSON.Json.Serialize(obj);
}
