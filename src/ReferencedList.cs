/*
 * Pairs each item with an integer ID in a parallel list, so an item stays reachable by the ID Add
 * returned even after removals shift indices.
 */
using System.Collections;
using System.Collections.Generic;

public class ReferencedList<T> : IEnumerable
{
	List<T> _list = new List<T>();
	List<int> _ids = new List<int>();
	public IEnumerator GetEnumerator()
	{
		return _list.GetEnumerator();
	}
	public T this[int i]
	{
		get{return _list[i];}
		set{_list[i] = value;}
	}
	public int Add(T item)
	{
		int id = GetNewID();
		_list.Add(item);
		_ids.Add(id);
		return id;
	}
	public void Remove(T item)
	{
		_ids.RemoveAt(_list.IndexOf(item));
		_list.Remove(item);
	}
	public void RemoveAt(int index)
	{
		_ids.RemoveAt(index);
		_list.RemoveAt(index);
	}
	public void RemoveByID(int id)
	{
		_list.RemoveAt(_ids.IndexOf(id));
		_ids.Remove(id);
	}
	public T GetByID(int id)
	{
		return _list[_ids.IndexOf(id)];
	}
	public int GetIDOf(T item)
	{
		return _ids[_list.IndexOf(item)];
	}
	/// <summary>
	/// Picks the smallest unused ID, so freed IDs come back: after adding 0, 1, 2 and removing 1,
	/// the next Add gets 1.
	/// </summary>
	int GetNewID()
	{
		int number = 0;
		while(_ids.Contains(number))
		{
			number++;
		}
		return number;
	}
}
