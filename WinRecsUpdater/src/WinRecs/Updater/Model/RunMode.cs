/*
 * Empty run-mode types; TestRunMode accepts a test file path but stores nothing.
 */
namespace WinRecs.Updater.Model
{
    public class RunMode
    {
        public RunMode()
        {
        }
    }

    public class TestRunMode : RunMode
    {
        public TestRunMode(string testFilePath)
        {
        }
    }
}
