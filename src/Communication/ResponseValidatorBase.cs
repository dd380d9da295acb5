/*
 * Accepts a RestSharp response only when it has no transport exception and a status of 200, 204 or
 * 304. Otherwise a 413 becomes an InvalidAvatarException, and every other failure goes to the
 * subclass's ValidateContent.
 */
using System;
using System.Linq;
using System.Net;
using Dalnerix.SSO.Client.Exceptions;
using Dalnerix.SSO.Client.Exceptions.CSM;
using RestSharp;

namespace Dalnerix.SSO.Client.Communication
{
	internal abstract class ResponseValidatorBase : IResponseValidator
	{
		private readonly HttpStatusCode[] _validStatusCodes = new[]
		{
			HttpStatusCode.OK,
			HttpStatusCode.NoContent,
			HttpStatusCode.NotModified
		};

		/// <summary>
		/// Runs only for failed responses other than 413, including a transport error that still
		/// reports status 200.
		/// </summary>
		protected abstract void ValidateContent(IRestResponse response);

		private bool IsValid(IRestResponse response)
		{
			return response.ErrorException == null && _validStatusCodes.Contains(response.StatusCode);
		}

		public void Validate(IRestResponse response)
		{
			if (IsValid(response))
				return;

			if (response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
				throw new InvalidAvatarException("Avatar size is too big. Try a smaller one.");
			
			ValidateContent(response);
		}
	}
}
