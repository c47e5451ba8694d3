/*
 * An immutable pair holding a database's name and the text shown for it.
 */
namespace WinRecs.Updater.Model
{
	public class DatabaseName
	{
		public DatabaseName(string name, string displayName)
		{
			this.Name = name;
			this.DisplayName = displayName;
		}

		public string Name { get; }

		public string DisplayName { get; }
	}
}
