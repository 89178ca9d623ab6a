/*
 * Callback signatures that report whether posting a tweet or requesting a token succeeded, with
 * the token response.
 */
namespace Twitter
{
	public delegate void PostTweetCallback(bool success);
	public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
	public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
}
