/*
 * Simple data holders for the two token results of a Twitter OAuth sign-in. One holds the request
 * token and its secret, and the other holds the access token, its secret and the user's id and
 * screen name. Both override ToString to print every field, secrets included.
 */
using UnityEngine;
using System.Security.Cryptography;
using JsonFx.Json;
using System.Runtime.CompilerServices;

namespace Twitter
{
	public class RequestTokenResponse
	{
		public string Token { get; set; }
		public string TokenSecret { get; set; }
		public override string ToString ()
		{
			return string.Format("[RequestTokenResponse: Token={0}, TokenSecret={1}]", Token, TokenSecret);
		}
	}

	public class AccessTokenResponse
	{
		public string Token { get; set; }
		public string TokenSecret { get; set; }

		public string UserId { get; set;}
		public string ScreenName { get; set;}

		public override string ToString ()
		{
			return string.Format("[AccessTokenResponse: Token={0}, TokenSecret={1}, UserId={2}, ScreenName={3}]", Token, TokenSecret, UserId, ScreenName);
		}
	}

}
