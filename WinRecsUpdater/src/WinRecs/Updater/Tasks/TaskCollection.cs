/*
 * Holds tasks in an ordered list and implements the collection interface by passing each call to
 * that list. Duplicates are therefore allowed, and enumeration follows insertion order. The
 * enumerable constructor copies the sequence, so later changes to the source do not reach the
 * collection, and a null source throws from the list constructor.
 */
using System;
using System.Collections.Generic;

namespace WinRecs.Updater.Tasks
{
  public class TaskCollection: ITaskCollection
  {
    private readonly List<ITask> collection = new List<ITask>();

    public TaskCollection()
    {
      this.collection = new List<ITask>();
    }

    public TaskCollection(IEnumerable<ITask> collection)
    {
      this.collection = new List<ITask>(collection);
    }

    public int Count => this.collection.Count;

    public bool IsReadOnly => ((ICollection<ITask>)this.collection).IsReadOnly;

    public bool Contains(ITask item){ return this.collection.Contains(item); }
    public void Clear() { this.collection.Clear(); }
    public void Add(ITask item){ this.collection.Add(item); }

    public bool Remove(ITask item)
    { 
      return this.collection.Remove(item);
    }

    public void CopyTo(ITask[] array, int arrayIndex)
    {
      this.collection.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// DebuggerStepThrough keeps the debugger from stepping into these one-line enumerator calls.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public IEnumerator<ITask> GetEnumerator()
    {
      return this.collection.GetEnumerator();
    }

    #region IEnumerable implementation

    [System.Diagnostics.DebuggerStepThrough]
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion
  }
}
