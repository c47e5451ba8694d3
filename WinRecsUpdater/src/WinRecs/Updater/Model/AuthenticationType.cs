/*
 * Three authentication choices, numbered 0 to 2 explicitly, so their numeric values do not depend
 * on member order.
 */
namespace WinRecs.Updater.Model
{
	public enum AuthenticationType
	{
		Lorlanix = 0,
		Windows = 1,
		SqlServer = 2
	}
}
