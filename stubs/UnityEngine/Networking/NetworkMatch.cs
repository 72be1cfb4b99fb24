// Stand-in for UnityEngine.Networking.Match / .Types (UNET matchmaking): there is no matchmaking service here; creating a
// match succeeds on a later frame (this process hosts it, nobody else can join), joining answers that no match is available.
using System.Collections;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong
	{
		Invalid = ulong.MaxValue
	}
}

namespace UnityEngine.Networking.Match
{
	public class MatchInfo
	{
		public NetworkID networkId { get; set; }
	}

	public class NetworkMatch : MonoBehaviour
	{
		public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

		public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return StartCoroutine(Created(callback));
		}

		IEnumerator Created(DataResponseDelegate<MatchInfo> callback)
		{
			yield return 0;
			callback(true, string.Empty, new MatchInfo { networkId = (NetworkID)(ulong)Time.frameCount });
		}

		public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return StartCoroutine(NoMatch(callback));
		}

		IEnumerator NoMatch(DataResponseDelegate<MatchInfo> callback)
		{
			yield return 0;
			callback(false, "offline", null);
		}
	}
}
