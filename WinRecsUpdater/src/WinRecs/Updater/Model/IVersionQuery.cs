/*
 * A single method that yields a Version; implementations shown may return null.
 */
namespace WinRecs.Updater.Model
{
	using System;

	public interface IVersionQuery
	{
		Version GetVersion();
	}
}
