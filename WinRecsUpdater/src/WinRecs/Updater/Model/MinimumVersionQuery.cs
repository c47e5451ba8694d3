/*
 * Always yields the fixed minimum version 2017.3.335, building a new Version object on every call.
 */
namespace WinRecs.Updater.Model
{
	using System;

	public class MinimumVersionQuery : IVersionQuery
	{
		public const string MINIMUM_VERSION = "2017.3.335";

		public static Version MinimumVersion
		{
			get
			{
				return new Version(MINIMUM_VERSION);
			}
		}

		public Version GetVersion()
		{
			return MinimumVersion;
		}
	}
}
