/*
 * Update-version query that substitutes a supplied version for the assembly version and, because
 * it passes null to the base, uses no script version.
 */
namespace WinRecs.Updater.Model
{
	using System;

	public class TestUpdateVersionGetter : UpdateVersionQuery
	{
		public TestUpdateVersionGetter(Version testVersion) : base(null)
		{
			this.testVersion = testVersion;
		}

		protected override Version AssemblyVersion
		{
			get
			{
				return testVersion;
			}
		}

		private readonly Version testVersion;
	}
}
