namespace Quariro.Unity.Nitron
{
	/// <summary>
	/// Security domain handed to PowerUI for the maker's own HTML pages (the ad page and its custom tags).
	/// </summary>
	public class QuariroSecurityDomain : Nitro.NitroDomainManager
	{
	}
}

namespace Quariro.Unity.Utils
{
}

namespace Quariro.Common.I18N
{
}
