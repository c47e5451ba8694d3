/*
 * Immutable progress payload holding a percentage, a message and an optional exception; the
 * failure constructor fixes the percentage at -1.
 */
namespace WinRecs.Updater.Model
{
	using System;

	public class UpdaterProgressChangedEventArgs
	{
		/// <summary>
		/// The message defaults to an empty string, not null.
		/// </summary>
		public UpdaterProgressChangedEventArgs(int progressPercentage) : this(progressPercentage, string.Empty)
		{
		}

		public UpdaterProgressChangedEventArgs(int progressPercentage, string progressMessage)
		{
			ProgressPercentage = progressPercentage;
			ProgressMessage = progressMessage;
			Exception = null;
		}

		public UpdaterProgressChangedEventArgs(Exception x, string message) : this(-1, message)
		{
			Exception = x;
		}

		public int ProgressPercentage
		{
			get;
		}

		public string ProgressMessage
		{
			get;
		}

		public Exception Exception
		{
			get;
		}
	}
}
