/*
 * Holds one named value, given either as a string or as raw bytes, and renders it in three forms:
 * "name=value" text for a query string, bytes for a form body, or a JSON member. The string value
 * takes precedence whenever it is set. The encoding defaults to UTF-8 and serves both to turn
 * bytes into text and to percent-encode, while the name itself is never URL-encoded.
 */
using System.IO;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace Dalnerix.SSO.Client.Communication
{
	internal class HTTPParameter
	{
		private readonly string _name;

		private readonly string _stringValue;

		private readonly byte[] _byteValue;

		private readonly Encoding _encoding;

		private readonly bool _urlEncode;

		private HTTPParameter(string name, Encoding encoding, bool urlEncode)
		{
			_name = name;
			_encoding = (encoding ?? Encoding.UTF8);
			_urlEncode = urlEncode;
		}

		public HTTPParameter(string name, string stringValue, bool urlEncode = false, Encoding encoding = null)
			:this(name, encoding, urlEncode)
		{
			_stringValue = stringValue;
		}

		public HTTPParameter(string name, byte[] byteValue, bool urlEncode = false, Encoding encoding = null)
			: this(name, encoding, urlEncode)
		{
			_byteValue = byteValue;
		}

		/// <summary>
		/// With URL encoding on, the string "a b" under the name q gives "q=a+b". A byte value is
		/// first decoded to text with the encoding and then encoded the same way.
		/// </summary>
		public override string ToString()
		{
			if (_stringValue != null)
			{
				if (_urlEncode)
					return _name + "=" + HttpUtility.UrlEncode(_stringValue, _encoding);
				return _name + "=" + _stringValue;
			}

			StringBuilder builder = new StringBuilder();
			builder.Append(_name);
			builder.Append("=");

			if (!_urlEncode)
				builder.Append(_encoding.GetString(_byteValue));
			else
				builder.Append(HttpUtility.UrlEncode(_encoding.GetString(_byteValue), _encoding));

			return builder.ToString();
		}

		public byte[] ToByteArray()
		{
			MemoryStream stream = new MemoryStream();
			byte[] b = _encoding.GetBytes(_name);
			stream.Write(b, 0, b.Length);

			b = _encoding.GetBytes("=");
			stream.Write(b, 0, b.Length);

			if (_stringValue != null)
			{
				if (_urlEncode)
				{
					b = HttpUtility.UrlEncodeToBytes(_stringValue, _encoding);
					stream.Write(b, 0, b.Length);
				}
				else
				{
					b = _encoding.GetBytes(_stringValue);
					stream.Write(b, 0, b.Length);
				}
			}
			else
			{
				// Raw bytes are percent-encoded directly here without going through the encoding,
				// unlike ToString, which decodes them to text first.
				if (_urlEncode)
				{
					b = HttpUtility.UrlEncodeToBytes(_byteValue);
					stream.Write(b, 0, b.Length);
				}
				else
				{
					stream.Write(_byteValue, 0, _byteValue.Length);
				}
			}

			return stream.ToArray();
		}

		public string ToJson()
		{
			// Name and value are written as escaped JSON strings; a byte-only parameter writes its
			// bytes decoded with the encoding.
			return JsonConvert.ToString(_name) + ":" + JsonConvert.ToString(_stringValue ?? _encoding.GetString(_byteValue));
		}
	}
}
