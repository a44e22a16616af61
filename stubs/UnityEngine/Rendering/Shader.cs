// Stands in for the engine's Shader: a named shader that only keeps its name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		Shader(string name)
		{
			this.name = name;
		}

		/// <summary>Every name finds one shared shader of that name.</summary>
		public static Shader Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Shader shader;
			if (!found.TryGetValue(name, out shader))
			{
				found[name] = shader = new Shader(name);
			}
			return shader;
		}
	}
}
