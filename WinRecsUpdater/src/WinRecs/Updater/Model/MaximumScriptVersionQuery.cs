/*
 * Reports the highest script version known to a script enumerator. GetVersion delegates to the
 * overridable Get, so the Empty variant can return null without any enumerator.
 */
namespace WinRecs.Updater.Model
{
	using System;

	using WinRecs.Updater.Content;


	public class MaximumScriptVersionQuery : IVersionQuery
	{
		public MaximumScriptVersionQuery(IVersionedScriptEnumerator scriptEnumerator)
		{
			this.scriptEnumerator = scriptEnumerator;
		}

		public Version GetVersion()
		{
			return Get();
		}

		protected virtual Version Get()
		{
			return scriptEnumerator.GetMaxScriptVersion();
		}

		/// <summary>
		/// Shared instance returning null; UpdateVersionQuery then keeps the assembly version,
		/// because comparing with null is false.
		/// </summary>
		public static IVersionQuery Empty = new EmptyMaximumVersionQuery();

		private readonly IVersionedScriptEnumerator scriptEnumerator;

		private class EmptyMaximumVersionQuery : MaximumScriptVersionQuery
		{
			public EmptyMaximumVersionQuery() : base(null)
			{
			}

			protected override Version Get()
			{
				return null;
			}
		}
	}
}
