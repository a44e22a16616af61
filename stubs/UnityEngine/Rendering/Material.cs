// Stands in for the engine's Material and ProceduralMaterial: a shader and the properties set on it, kept in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		int queue = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
		}

		/// <summary>A material from shader source text; the shader is named after the source's Shader "name".</summary>
		public Material(string contents)
		{
			string shaderName = contents ?? string.Empty;
			int open = shaderName.IndexOf('"');
			int close = open >= 0 ? shaderName.IndexOf('"', open + 1) : -1;
			shader = Shader.Find(close > open ? shaderName.Substring(open + 1, close - open - 1) : shaderName);
			name = string.Empty;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			queue = source.queue;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		public int passCount { get { return 1; } }

		public int renderQueue
		{
			// 2000 unless set, whatever the shader; Unity takes an unset queue from the shader.
			get { return queue >= 0 ? queue : 2000; }
			set { queue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		/// <summary>
		/// True only for properties set on this material, not for those its shader declares, which
		/// Unity also counts.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName) || vectors.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }

		public Color GetColor(string propertyName)
		{
			Color color;
			return colors.TryGetValue(propertyName, out color) ? color : new Color(0f, 0f, 0f, 0f);
		}

		public float GetFloat(string propertyName)
		{
			float value;
			return floats.TryGetValue(propertyName, out value) ? value : 0f;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture texture;
			return textures.TryGetValue(propertyName, out texture) ? texture : null;
		}

		public bool SetPass(int pass)
		{
			return pass >= 0 && pass < passCount;
		}

		public void CopyPropertiesFromMaterial(Material source)
		{
			foreach (KeyValuePair<string, Color> pair in source.colors) colors[pair.Key] = pair.Value;
			foreach (KeyValuePair<string, float> pair in source.floats) floats[pair.Key] = pair.Value;
			foreach (KeyValuePair<string, Texture> pair in source.textures) textures[pair.Key] = pair.Value;
			foreach (KeyValuePair<string, Vector4> pair in source.vectors) vectors[pair.Key] = pair.Value;
		}
	}

	public sealed class ProceduralMaterial : Material
	{
		ProceduralMaterial(Shader shader) : base(shader)
		{
		}

		/// <summary>Textures are never generated here, so nothing is ever pending.</summary>
		public bool isProcessing { get { return false; } }
	}
}
