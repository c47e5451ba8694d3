namespace WinRecs.Updater.Model
{
	using WinRecs.Updater.Content;
	using WinRecs.Updater.Tasks;

	/// <summary>
	/// Settings that the update run reads.
	/// </summary>
	public interface IDatabaseUpdaterProperties
	{
		IDbConnector Connector { get; set; }
		string DatabaseName { get; set; }
		string ScriptDirectory { get; set; }

		/// <summary>
		/// When set, the scripts come from here instead of ScriptDirectory.
		/// </summary>
		IVersionedScriptEnumerator ScriptEnumerator { get; set; }

		bool IsCreateNewDatabaseMode { get; set; }

		/// <summary>
		/// Tells the run whether to keep going after a failed step.
		/// </summary>
		bool IsContinueOnError { get; set; }
	}
}
