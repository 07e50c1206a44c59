/*
 * A list wrapper that raises Added for each item entering and Removed for each item leaving, so
 * subscribers can mirror its contents. Clear raises Removed for every item before emptying the
 * list. The index setter raises Removed for the old item and Added for the new one, even when both
 * are the same object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CYVANO.Xml.Documents.Messages
{
  public sealed class XrList<T> : IList<T>
  {
    readonly IList<T> _list = new List<T>();

    public event Action<T> Added;
    private void RaiseAdded(T item) => Added?.Invoke(item);

    public event Action<T> Removed;
    private void RaiseRemoved(T item) => Removed?.Invoke(item);

    public IEnumerator<T> GetEnumerator() => _list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Add(T item)
    {
      _list.Add(item);
      RaiseAdded(item);
    }

    public void Clear()
    {
      // Handlers run while _list is being enumerated, so a handler must not add to or remove from
      // this list.
      foreach (var i in _list)
      {
        RaiseRemoved(i);
      }
      _list.Clear();
    }

    public bool Contains(T item) => _list.Contains(item);
    public void CopyTo(T[] array, int arrayIndex) => _list.CopyTo(array, arrayIndex);

    public bool Remove(T item)
    {
      // Removed fires only when an item was actually found. With duplicates, only the first
      // occurrence is removed.
      if (!_list.Remove(item)) return false;
      
      RaiseRemoved(item);
      return true;
    }

    public int Count => _list.Count;
    public bool IsReadOnly => _list.IsReadOnly;
    public int IndexOf(T item) => _list.IndexOf(item);

    public void Insert(int index, T item)
    {
      _list.Insert(index, item);
      RaiseAdded(item);
    }

    public void RemoveAt(int index)
    {
      // The item is read first, so an out-of-range index throws before anything changes or any
      // event fires.
      var item = _list[index];
      _list.RemoveAt(index);
      RaiseRemoved(item);
    }

    public T this[int index]
    {
      get => _list[index];
      set
      {
        // Reading the old item first means a bad index throws before Removed is raised.
        var oldItem = _list[index];
        RaiseRemoved(oldItem);
        _list[index] = value;
        RaiseAdded(value);
      }
    }
  }
}
