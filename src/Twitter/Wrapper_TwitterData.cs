/*
 * Plain property holders. One holds a token and its secret, and the other adds a user id and a
 * screen name.
 */
namespace Twitter
{
	public class RequestTokenResponse
	{
		public string Token { get; set; }
		
		public string TokenSecret { get; set; }
	}

	public class AccessTokenResponse
	{
		public string Token { get; set; }

		public string TokenSecret { get; set; }

		public string UserId { get; set; }

		public string ScreenName { get; set; }
	}
}
