// Stand-in for the Unity engine: UnityEngine.Networking. The scripts only import the namespace, so it holds one empty
// type; there is no network.
namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
	}
}
