// Stands in for the engine's WWWForm: fields sent url-encoded, or as multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<string> names = new List<string>();
		readonly List<byte[]> values = new List<byte[]>();
		readonly List<string> fileNames = new List<string>();
		readonly List<string> types = new List<string>();
		readonly string boundary = "----form" + Guid.NewGuid().ToString("N");
		bool multipart;

		public void AddField(string fieldName, string value)
		{
			// A null value is sent as an empty field in this stub, whereas Unity passes it
			// straight to Encoding.GetBytes, which throws ArgumentNullException.
			Add(fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty), null, "text/plain; charset=utf-8");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			multipart = true;
			Add(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
		}

		void Add(string name, byte[] value, string fileName, string type)
		{
			names.Add(name);
			values.Add(value);
			fileNames.Add(fileName);
			types.Add(type);
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "Content-Type", multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" },
				};
			}
		}

		public byte[] data
		{
			get
			{
				if (!multipart)
				{
					List<string> pairs = new List<string>();
					for (int i = 0; i < names.Count; i++)
					{
						pairs.Add(WWW.EscapeURL(names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(values[i])));
					}
					return Encoding.UTF8.GetBytes(string.Join("&", pairs));
				}
				using (MemoryStream stream = new MemoryStream())
				{
					for (int i = 0; i < names.Count; i++)
					{
						string part = "--" + boundary + "\r\nContent-Type: " + types[i] + "\r\nContent-Disposition: form-data; name=\"" + names[i] + "\""
							+ (fileNames[i] != null ? "; filename=\"" + fileNames[i] + "\"" : string.Empty) + "\r\n\r\n";
						Write(stream, Encoding.UTF8.GetBytes(part));
						Write(stream, values[i]);
						Write(stream, Encoding.UTF8.GetBytes("\r\n"));
					}
					Write(stream, Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
					return stream.ToArray();
				}
			}
		}

		static void Write(Stream stream, byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
