/*
 * Describes one HTTP call as a method, a base address and an ordered list of parameters, and
 * renders those parameters in three forms: a query string for the address, a '&'-joined form body,
 * or a flat JSON object. POST sends the parameters only in the body and GET only in the address;
 * any other method puts them in both. The constructor without a content type picks form-urlencoded
 * UTF-8 for POST and leaves ContentType null for every other method.
 */
using System;
using System.IO;
using System.Text;

namespace Dalnerix.SSO.Client.Communication
{
	[System.Diagnostics.DebuggerDisplay("{Method} {BaseAddress.AbsoluteUri}")]
	internal class HTTPInvocationSignature
	{
		private readonly HTTPParameter[] _parameters;

		public Method Method { get; private set; }

		public Uri BaseAddress { get; private set; }

		public string ContentType { get; set; }

		public HTTPInvocationSignature(Method method, Uri baseAddress, params HTTPParameter[] parameters)
		{
			_parameters = parameters;
			Method = method;
			BaseAddress = baseAddress;
			if (method == Method.Post)
			{
				ContentType = "application/x-www-form-urlencoded;charset=utf-8";
			}
		}

		public HTTPInvocationSignature(Method method, Uri baseAddress, string contentType, params HTTPParameter[] parameters)
		{
			_parameters = parameters;
			Method = method;
			BaseAddress = baseAddress;
			ContentType = contentType;
		}

		/// <summary>
		/// The query keeps a trailing '&amp;', so parameters a=1 and b=2 give "?a=1&amp;b=2&amp;".
		/// Resolving that relative URI against the base keeps the base path and replaces its query.
		/// </summary>
		public Uri GetInvocationAddress()
		{
			if (Method == Method.Post)
			{
				return BaseAddress;
			}

			StringBuilder builder = new StringBuilder();

			if (_parameters.Length != 0)
				builder.Append("?");

			foreach (HTTPParameter p in _parameters)
			{
				builder.AppendFormat("{0}&", p);
			}

			return new Uri(BaseAddress, new Uri(builder.ToString(), UriKind.Relative));
		}

		public byte[] GetBody()
		{
			if (Method == Method.Get)
				return new byte[0];

			MemoryStream stream = new MemoryStream();
			for (int i = 0; i < _parameters.Length; i++)
			{
				byte[] b = _parameters[i].ToByteArray();
				stream.Write(b, 0, b.Length);

				if (i != _parameters.Length - 1)
				{
					b = Encoding.UTF8.GetBytes("&");
					stream.Write(b, 0, b.Length);
				}
			}
			return stream.ToArray();
		}

		public string GetJsonBody()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("{");
			foreach (var p in _parameters)
			{
				builder.AppendFormat("{0},", p.ToJson());
			}
			if (_parameters.Length != 0)
				builder.Length--;
			builder.Append("}");

			return builder.ToString();
		}
	}
}
