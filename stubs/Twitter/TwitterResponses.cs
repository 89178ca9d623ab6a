// Stand-in for the Twitter plugin: the token responses its callbacks receive (no fields are read).
namespace Twitter
{
	public class RequestTokenResponse
	{
	}

	public class AccessTokenResponse
	{
	}
}
