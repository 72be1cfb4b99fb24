/*
 * Atlas packing modes; SmallestSpace is 0, so it is the enum default.
 */
namespace Blaze
{
	public enum AtlasingMode
	{
		Columns = 1,
		SmallestSpace = 0,
	}
}
