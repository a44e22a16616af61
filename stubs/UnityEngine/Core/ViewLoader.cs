// Stand-in for the engine's prefab files: reads a plain text view (.view) into a GameObject prefab.
//
// Format, one item a line; indentation (spaces, a tab counts 4) nests an item under the line above it
// with less indentation; blank lines and lines starting with # are skipped.
//   Name              a GameObject; the first one is the root (it takes the file's name, as a prefab
//                     does), the others are children of the GameObject they are indented under
//   :TypeName         a component added to that GameObject (short or full class name, from any loaded
//                     assembly: the game's StartPage, the UI toolkit's UILabel, ...); ":Transform" is its
//                     Transform; components a class requires ([RequireComponent]) are added when missing
//   member = value    under a component: its field (any visibility, first) or property (with a setter);
//                     right under a GameObject: active, tag, layer, or a member of its Transform
//                     (localPosition, localEulerAngles, localScale, ...)
// Values, read by the member's type:
//   1  -2.5  true  Name (enum; A|B for flags; or a number)  null
//   text up to the end of the line, or "quoted \" \\ \n \t"
//   (x, y[, z[, w]])   a struct through its constructor: Vector2/3/4, Quaternion, Rect (x, y, w, h), Color (r, g, b[, a])
//   #RRGGBB[AA]        a Color / Color32
//   @path[:Type]       an object of this view by path from the root ("@" is the root itself, "@Panel/Grid");
//                      without :Type the GameObject, its Transform or the component the member's type asks for
//   $path              another resource: Resources.Load(path, member's type), e.g. $UILocal/AtlasObject/Main
//   [a, b, c]          an array or List<T> of any of these
//   {a = 1, b = @X}    a new instance of the member's class with those members set (e.g. an event delegate)
// Example (UILocal/Prefabs/StartPage.view):
//   StartPage
//     :StartPage
//       rootPanel = @Panel:UIPanel
//       buttons = [@Panel/Ok:UIButton, @Panel/Cancel:UIButton]
//     Panel
//       localPosition = (0, 10, 0)
//       :UIPanel
//         depth = 3
//       Ok
//         :UIButton
//       Cancel
//         active = false
//         :UIButton
// The prefab is an asset: not in the scene and no life cycle until it is instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class ViewLoader
	{
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		sealed class Assignment
		{
			public object Target;
			public string Member;
			public string Value;
			public int Line;
		}

		sealed class Context
		{
			public string File;
			public int Line;
			public GameObject Root;

			public void Warn(string message)
			{
				Debug.LogWarning(File + ":" + Line + ": " + message);
			}
		}

		internal static GameObject Load(string file)
		{
			string[] lines = System.IO.File.ReadAllLines(file, Encoding.UTF8);
			Context ctx = new Context { File = file };
			List<Assignment> assignments = new List<Assignment>();
			// (indent, GameObject or Component)
			List<KeyValuePair<int, object>> stack = new List<KeyValuePair<int, object>>();
			EngineLoop.BeginAssets();
			try
			{
				for (int i = 0; i < lines.Length; i++)
				{
					ctx.Line = i + 1;
					string raw = lines[i];
					string text = raw.Trim();
					if (text.Length == 0 || text.StartsWith("#"))
						continue;
					int indent = Indent(raw);
					while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent)
						stack.RemoveAt(stack.Count - 1);
					object owner = stack.Count > 0 ? stack[stack.Count - 1].Value : null;

					if (text.StartsWith(":"))
					{
						GameObject go = owner as GameObject;
						if ((object)go == null)
						{
							ctx.Warn("a component must be under a GameObject");
							continue;
						}
						string typeName = text.Substring(1).Trim();
						Component c;
						if (typeName == "Transform" || typeName == "UnityEngine.Transform")
							c = go.transform;
						else
						{
							Type t = EngineTypes.FindComponentType(typeName);
							if (t == null || t.IsAbstract)
							{
								ctx.Warn("no component class '" + typeName + "'");
								stack.Add(new KeyValuePair<int, object>(indent, new object()));
								continue;
							}
							c = go.AttachNew(t);
						}
						stack.Add(new KeyValuePair<int, object>(indent, c));
						continue;
					}

					int eq = AssignmentSign(text);
					if (eq > 0)
					{
						if (owner == null)
						{
							ctx.Warn("an assignment must be under a GameObject or a component");
							continue;
						}
						assignments.Add(new Assignment { Target = owner, Member = text.Substring(0, eq).Trim(), Value = text.Substring(eq + 1).Trim(), Line = i + 1 });
						continue;
					}

					GameObject child = new GameObject(text);
					if ((object)ctx.Root == null)
					{
						if (owner != null)
							ctx.Warn("the root must come first");
						ctx.Root = child;
					}
					else
					{
						GameObject parent = owner as GameObject;
						if ((object)parent == null)
						{
							ctx.Warn("'" + text + "' is not under a GameObject; put under the root");
							parent = ctx.Root;
						}
						child.transform.Attach(parent.transform);
					}
					stack.Add(new KeyValuePair<int, object>(indent, child));
				}
				if ((object)ctx.Root == null)
				{
					ctx.Warn("no GameObject in the view");
					return null;
				}
				ctx.Root.name = Path.GetFileNameWithoutExtension(file);
				foreach (Component c in ctx.Root.GetComponentsInChildren(typeof(Component), true))
					c.gameObject.AddRequired(c.GetType(), false);
				foreach (Assignment a in assignments)
				{
					ctx.Line = a.Line;
					Apply(a, ctx);
				}
				return ctx.Root;
			}
			finally
			{
				EngineLoop.EndAssets();
			}
		}

		static int Indent(string line)
		{
			int n = 0;
			foreach (char c in line)
			{
				if (c == ' ')
					n++;
				else if (c == '\t')
					n += 4;
				else
					break;
			}
			return n;
		}

		// Index of the '=' of "member = value", or -1.
		static int AssignmentSign(string text)
		{
			int eq = text.IndexOf('=');
			if (eq <= 0)
				return -1;
			string member = text.Substring(0, eq).Trim();
			if (member.Length == 0 || !(char.IsLetter(member[0]) || member[0] == '_'))
				return -1;
			foreach (char c in member)
				if (!(char.IsLetterOrDigit(c) || c == '_'))
					return -1;
			return eq;
		}

		static void Apply(Assignment a, Context ctx)
		{
			GameObject go = a.Target as GameObject;
			if ((object)go != null)
			{
				switch (a.Member)
				{
					case "active":
						go.m_ActiveSelf = (bool)Convert(a.Value, typeof(bool), ctx);
						return;
					case "tag":
						go.tag = (string)Convert(a.Value, typeof(string), ctx);
						return;
					case "layer":
						go.layer = (int)Convert(a.Value, typeof(int), ctx);
						return;
				}
				a.Target = go.transform;
			}
			if (a.Target.GetType() == typeof(object))
				return; // under a component that could not be made
			SetMember(a.Target, a.Member, a.Value, ctx, true);
		}

		static void SetMember(object target, string member, string value, Context ctx, bool record)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, AnyInstance);
				if (f != null && !f.IsInitOnly && !f.IsLiteral)
				{
					f.SetValue(target, Convert(value, f.FieldType, ctx));
					return;
				}
			}
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(member, AnyInstance);
				if (p == null || p.GetIndexParameters().Length != 0)
					continue;
				MethodInfo setter = p.GetSetMethod(true);
				if (setter == null)
					break;
				object v = Convert(value, p.PropertyType, ctx);
				try
				{
					p.SetValue(target, v, null);
				}
				catch (TargetInvocationException e)
				{
					ctx.Warn(member + ": " + (e.InnerException ?? e).Message);
					return;
				}
				Component c = target as Component;
				if (record && (object)c != null && !(c is Transform))
				{
					if (c.m_ViewProperties == null)
						c.m_ViewProperties = new List<KeyValuePair<PropertyInfo, object>>();
					c.m_ViewProperties.Add(new KeyValuePair<PropertyInfo, object>(p, v));
				}
				return;
			}
			ctx.Warn("no settable member '" + member + "' on " + target.GetType().Name);
		}

		// ---- values ----

		static object Convert(string text, Type type, Context ctx)
		{
			text = text.Trim();
			try
			{
				return ConvertOrThrow(text, type, ctx);
			}
			catch (Exception e)
			{
				ctx.Warn("cannot read '" + text + "' as " + type.Name + ": " + e.Message);
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
		}

		static object ConvertOrThrow(string text, Type type, Context ctx)
		{
			if (text == "null")
			{
				if (type.IsValueType)
					throw new FormatException("null for a value type");
				return null;
			}
			if (text.StartsWith("@"))
				return Reference(text.Substring(1), type, ctx);
			if (text.StartsWith("$"))
			{
				Type want = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
				Object asset = Resources.Load(text.Substring(1).Trim(), want);
				if ((object)asset == null)
					ctx.Warn("no resource '" + text.Substring(1).Trim() + "' of type " + want.Name);
				return asset;
			}
			Type elem = ElementType(type);
			if (elem != null)
			{
				if (!text.StartsWith("[") || !text.EndsWith("]"))
					throw new FormatException("a list is written [a, b, ...]");
				List<string> items = Split(text.Substring(1, text.Length - 2));
				if (type.IsArray)
				{
					Array arr = Array.CreateInstance(elem, items.Count);
					for (int i = 0; i < items.Count; i++)
						arr.SetValue(Convert(items[i], elem, ctx), i);
					return arr;
				}
				IList list = (IList)Activator.CreateInstance(type);
				foreach (string item in items)
					list.Add(Convert(item, elem, ctx));
				return list;
			}
			if (text.StartsWith("{") && text.EndsWith("}"))
			{
				object inst;
				try
				{
					inst = Activator.CreateInstance(type, true);
				}
				catch (MissingMethodException)
				{
					// a class made only with a params list (an animation curve's keys) starts with none
					ConstructorInfo keys = Array.Find(type.GetConstructors(), c => c.GetParameters().Length == 1 && c.GetParameters()[0].IsDefined(typeof(ParamArrayAttribute), false));
					inst = keys != null ? keys.Invoke(new object[] { Array.CreateInstance(keys.GetParameters()[0].ParameterType.GetElementType(), 0) })
						: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				}
				foreach (string item in Split(text.Substring(1, text.Length - 2)))
				{
					int eq = AssignmentSign(item);
					if (eq <= 0)
					{
						ctx.Warn("'" + item + "' is not member = value");
						continue;
					}
					SetMember(inst, item.Substring(0, eq).Trim(), item.Substring(eq + 1), ctx, false);
				}
				return inst;
			}
			if (type == typeof(string) || type == typeof(object))
				return text.StartsWith("\"") ? Unquote(text) : text;
			if (type == typeof(bool))
				return bool.Parse(text);
			if (type.IsEnum)
			{
				long n;
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
					return Enum.ToObject(type, n);
				return Enum.Parse(type, text.Replace('|', ','), true);
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
					return System.Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
				if (type == typeof(char))
					return Unquote(text)[0];
				return System.Convert.ChangeType(long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
			}
			if (text.StartsWith("#") && (type == typeof(Color) || type == typeof(Color32)))
				return HexColor(text.Substring(1), type);
			if (text.StartsWith("(") && text.EndsWith(")") && type.IsValueType)
				return Tuple(Split(text.Substring(1, text.Length - 2)), type);
			throw new FormatException("no way to read it");
		}

		static Type ElementType(Type type)
		{
			if (type.IsArray)
				return type.GetElementType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return type.GetGenericArguments()[0];
			return null;
		}

		static object Reference(string spec, Type type, Context ctx)
		{
			string path = spec;
			string typeName = null;
			int colon = spec.IndexOf(':');
			if (colon >= 0)
			{
				path = spec.Substring(0, colon).Trim();
				typeName = spec.Substring(colon + 1).Trim();
			}
			Transform t = path.Length == 0 || path == "." ? ctx.Root.transform : ctx.Root.transform.Find(path);
			if ((object)t == null)
				throw new FormatException("no object '" + path + "' in the view");
			if (typeName != null)
			{
				Component named = t.gameObject.GetComponent(typeName);
				if ((object)named == null)
					throw new FormatException("no " + typeName + " on '" + path + "'");
				return named;
			}
			if (type.IsAssignableFrom(typeof(GameObject)))
				return t.gameObject;
			if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
			{
				Component c = t.gameObject.GetComponent(type);
				if ((object)c == null)
					throw new FormatException("no " + type.Name + " on '" + path + "'");
				return c;
			}
			throw new FormatException("a reference for a " + type.Name);
		}

		static object Tuple(List<string> parts, Type type)
		{
			foreach (ConstructorInfo ctor in type.GetConstructors())
			{
				ParameterInfo[] ps = ctor.GetParameters();
				if (ps.Length != parts.Count)
					continue;
				bool numeric = true;
				foreach (ParameterInfo p in ps)
					numeric &= p.ParameterType.IsPrimitive && p.ParameterType != typeof(bool) && p.ParameterType != typeof(char);
				if (!numeric)
					continue;
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					args[i] = System.Convert.ChangeType(double.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture), ps[i].ParameterType, CultureInfo.InvariantCulture);
				return ctor.Invoke(args);
			}
			throw new FormatException("no constructor of " + type.Name + " takes " + parts.Count + " numbers");
		}

		static object HexColor(string hex, Type type)
		{
			if (hex.Length != 6 && hex.Length != 8)
				throw new FormatException("#RRGGBB or #RRGGBBAA");
			byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
			byte a = hex.Length == 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
			if (type == typeof(Color32))
				return new Color32(r, g, b, a);
			return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
		}

		static string Unquote(string text)
		{
			if (text.Length < 2 || !text.StartsWith("\"") || !text.EndsWith("\""))
				return text;
			StringBuilder b = new StringBuilder();
			for (int i = 1; i < text.Length - 1; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length - 1)
				{
					char n = text[++i];
					b.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n == 'r' ? '\r' : n);
				}
				else
					b.Append(c);
			}
			return b.ToString();
		}

		// Splits on the commas that are outside brackets and quotes.
		static List<string> Split(string text)
		{
			List<string> parts = new List<string>();
			if (text.Trim().Length == 0)
				return parts;
			int depth = 0;
			bool quoted = false;
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '\\')
						i++;
					else if (c == '"')
						quoted = false;
					continue;
				}
				if (c == '"')
					quoted = true;
				else if (c == '(' || c == '[' || c == '{')
					depth++;
				else if (c == ')' || c == ']' || c == '}')
					depth--;
				else if (c == ',' && depth == 0)
				{
					parts.Add(text.Substring(start, i - start).Trim());
					start = i + 1;
				}
			}
			parts.Add(text.Substring(start).Trim());
			return parts;
		}
	}
}
