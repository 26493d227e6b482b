using System;
using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// List of menu item objects.
	/// </summary>
	public class FNMenuItemList : List<FNMenuItem>
	{
		/// <summary>
		/// The list has changed.
		/// </summary>
		public event EventHandler ListChanged;

		/// <summary>
		/// Add a menu item object to the end of the list.
		/// </summary>
		/// <param name="control">The menu item to add.</param>
		public void Add(FNMenuItem control)
		{
			// Each mutating method raises ListChanged once after the base change; the shadowing
			// methods only apply when called through FNMenuItemList, not through List<FNMenuItem>.
			base.Add(control);
			FireListChanged();
		}

		/// <summary>
		/// Add a collection of menu item objects to the end of the list.
		/// </summary>
		/// <param name="collection">Collection to add.</param>
		public void AddRange(IEnumerable<FNMenuItem> collection)
		{
			base.AddRange(collection);
			FireListChanged();
		}

		/// <summary>
		/// Insert a menu item object into the list.
		/// </summary>
		/// <param name="index">Index where the menu item should be inserted.</param>
		/// <param name="control">The menu item to insert.</param>
		public void Insert(int index, FNMenuItem control)
		{
			base.Insert(index, control);
			FireListChanged();
		}

		/// <summary>
		/// Insert a collection of menu item objects into the list.
		/// </summary>
		/// <param name="index">Index where the menu item collection should be inserted.</param>
		/// <param name="collection">The menu item collection to insert.</param>
		public void InsertRange(int index, IEnumerable<FNMenuItem> collection)
		{
			base.InsertRange(index, collection);
			FireListChanged();
		}

		/// <summary>
		/// Remove a menu item object from the list.
		/// </summary>
		/// <param name="control">The menu item to remove.</param>
		/// <returns>True if the menu item was removed.</returns>
		public new bool Remove(FNMenuItem control)
		{
			bool removed = base.Remove(control);
			// No event when nothing was removed.
			if (removed)
				FireListChanged();
			return removed;
		}

		/// <summary>
		/// Remove a menu item object from the list.
		/// </summary>
		/// <param name="index">Index of the menu item to remove.</param>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
			FireListChanged();
		}

		/// <summary>
		/// Remove a range of menu item objects from the list.
		/// </summary>
		/// <param name="index">Index of first menu item to remove.</param>
		/// <param name="count">Number of menu items to remove.</param>
		public new void RemoveRange(int index, int count)
		{
			base.RemoveRange(index, count);
			FireListChanged();
		}

		/// <summary>
		/// Remove all the menu item objects that satisfy the specified condition.
		/// </summary>
		/// <param name="match">Specified condition that determines which menu items should be removed.</param>
		/// <returns>The number of menu items removed.</returns>
		public new int RemoveAll(Predicate<FNMenuItem> match)
		{
			int numRemoved = base.RemoveAll(match);
			if (numRemoved > 0)
				FireListChanged();
			return numRemoved;
		}

		/// <summary>
		/// Clear the list.
		/// </summary>
		public new void Clear()
		{
			// Clearing an empty list raises no event.
			if (Count > 0)
			{
				base.Clear();
				FireListChanged();
			}
		}

		/// <summary>
		/// Bring the menu item object to the end of the list.
		/// </summary>
		/// <param name="control">The menu item to bring to the end of the list.</param>
		public virtual void BringToFront(FNMenuItem control)
		{
			int index = IndexOf(control);
			if (index != -1 && index != Count-1)
			{
				// Remove and Add each already raise ListChanged, so listeners are notified three
				// times here.
				Remove(control);
				Add(control);
				FireListChanged();
			}
		}

		/// <summary>
		/// Send the menu item object to the beginning of the list.
		/// </summary>
		/// <param name="control">The menu item to send to the beginning of the list.</param>
		public virtual void SendToBack(FNMenuItem control)
		{
			// Index 0 is already at the front and -1 means absent; both are left alone.
			if (IndexOf(control) > 0)
			{
				Remove(control);
				Insert(0, control);
				FireListChanged();
			}
		}

		/// <summary>
		/// Fires the ListChanged event.
		/// </summary>
		private void FireListChanged()
		{
			// Copying to a local is not done, so the handler is read twice; this runs on the UI
			// thread only.
			if (ListChanged != null)
				ListChanged(this, EventArgs.Empty);
		}
	}
}
