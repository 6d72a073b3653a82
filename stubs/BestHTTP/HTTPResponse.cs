// Stand-in for BestHTTP's HTTPResponse: status, message and body of a finished request.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPResponse
	{
		string text;
		Texture2D texture;

		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public byte[] Data { get; private set; }
		public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }

		internal HTTPResponse(int statusCode, string message, byte[] data)
		{
			StatusCode = statusCode;
			Message = message;
			Data = data;
		}

		public string DataAsText { get { return Data == null ? string.Empty : text ??= Encoding.UTF8.GetString(Data); } }

		public Texture2D DataAsTexture2D
		{
			get
			{
				if (Data == null) return null;
				if (texture == null)
				{
					texture = new Texture2D(0, 0);
					texture.LoadImage(Data);
				}
				return texture;
			}
		}
	}
}
