using System;
using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI.Controls
{
	/// <summary>
	/// List of controls. A list with an owner holds the owner's children: adding a control makes
	/// the owner its parent, removing it clears that. Lists without an owner (null) just collect
	/// controls. Every change raises ListChanged.
	/// </summary>
	public class FNControlList : List<FNControl>
	{
		protected FNControl owner;

		/// <summary>
		/// The list has changed.
		/// </summary>
		public event EventHandler ListChanged;

		public FNControlList(FNControl owner)
		{
			this.owner = owner;
		}

		public new void Add(FNControl control)
		{
			base.Add(control);
			Adopt(control);
			FireListChanged();
		}

		public new void Insert(int index, FNControl control)
		{
			base.Insert(index, control);
			Adopt(control);
			FireListChanged();
		}

		public new bool Remove(FNControl control)
		{
			bool removed = base.Remove(control);
			if (removed)
			{
				Release(control);
				FireListChanged();
			}
			return removed;
		}

		public new void RemoveAt(int index)
		{
			FNControl control = this[index];
			base.RemoveAt(index);
			Release(control);
			FireListChanged();
		}

		public new void Clear()
		{
			if (Count > 0)
			{
				foreach (FNControl control in this)
					Release(control);
				base.Clear();
				FireListChanged();
			}
		}

		/// <summary>
		/// Moves the control to the end of the list, where it is drawn last and hit first.
		/// </summary>
		public virtual void BringToFront(FNControl control)
		{
			int index = IndexOf(control);
			if (index != -1 && index != Count - 1)
			{
				base.RemoveAt(index);
				base.Add(control);
				FireListChanged();
			}
		}

		void Adopt(FNControl control)
		{
			if (owner != null && control != null)
				control.Parent = owner;
		}

		void Release(FNControl control)
		{
			if (owner != null && control != null && control.Parent == owner)
				control.Parent = null;
		}

		void FireListChanged()
		{
			ListChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
