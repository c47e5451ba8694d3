/*
 * Holds an id, a display name and a description for a task, each set once through the constructor
 * and read-only afterwards.
 */
namespace WinRecs.Updater.Tasks
{
  public class TaskIdentifier: ITaskIdentifier
  {
    public TaskIdentifier(string id, string name, string description)
    {
      this.Id = id;
      this.Name = name;
      this.Description = description;
    }

    public string Id { get; }

    public string Name { get; }

    public string Description { get; }
  }
}
