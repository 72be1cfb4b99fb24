// Stand-in for UnityEngine.SocialPlatforms: only imported by the game, never used; one type keeps the namespace.
namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
	}
}
