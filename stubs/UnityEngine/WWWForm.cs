// Stand-in for the Unity engine: WWWForm, building a urlencoded body, or a multipart one when it holds binary data.
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add((fieldName, contents, fileName, mimeType));
		}

		internal HttpContent Content()
		{
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			MultipartFormDataContent body = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> field in fields) body.Add(new StringContent(field.Value), field.Key);
			foreach ((string name, byte[] data, string fileName, string mimeType) file in files)
			{
				ByteArrayContent part = new ByteArrayContent(file.data ?? new byte[0]);
				part.Headers.ContentType = new MediaTypeHeaderValue(string.IsNullOrEmpty(file.mimeType) ? "application/octet-stream" : file.mimeType);
				body.Add(part, file.name, file.fileName);
			}
			return body;
		}
	}
}
