/*
 * Yields the update's version as the larger of this assembly's version and an optional maximum
 * script version. The assembly version is read by reflection once, on first use, and cached by
 * Lazy.
 */
namespace WinRecs.Updater.Model
{
	using System;
	using System.Reflection;

	public class UpdateVersionQuery : IVersionQuery
	{
		public UpdateVersionQuery(IVersionQuery maximumScriptVersionQuery)
		{
			this.maximumScriptVersionQuery = maximumScriptVersionQuery;
			assemblyVersion = new Lazy<Version>(GetAssemblyVersion);
		}

		protected virtual Version AssemblyVersion
		{
			get
			{
				return assemblyVersion.Value;
			}
		}

		public Version GetVersion()
		{
			return GetVersion(maximumScriptVersionQuery?.GetVersion());
		}

		private Version GetVersion(Version maxScriptVersion = null)
		{
			Version productVersion = AssemblyVersion; // override for testing

			// Example: assembly 2017.3.400.0 with scripts up to 2017.4.10.0 returns 2017.4.10.0; a
			// null script version never compares greater, so the assembly version is returned.
			if (maxScriptVersion > productVersion)
				productVersion = maxScriptVersion;

			return productVersion;
		}

		private static Version GetAssemblyVersion()
		{
			return GetAssembly().GetName().Version;
		}

		private static Assembly GetAssembly()
		{
			return Assembly.GetAssembly(typeof(UpdateVersionQuery));
		}

		private readonly IVersionQuery maximumScriptVersionQuery;
		private readonly Lazy<Version> assemblyVersion;
	}
}
