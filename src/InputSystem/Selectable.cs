/*
 * Marks an object the input system can grab. Select stores the finger ID, which also serves as the
 * selected flag. Drag reaches OnDrag listeners only while selected, and Deselect clears the ID.
 * Extra Select or Deselect calls are ignored and raise no event.
 */
using System;
using InputSystem;
using UnityEngine;

namespace InputSystem
{
	[RequireComponent(typeof(Collider2D))]
	public class Selectable : MonoBehaviour, ISelectable
	{
		public event EventHandler OnSelect;
		public event EventHandler OnDeselect;
		public event EventHandler<DragEventArgs> OnDrag;

		public bool isEnabled { get; set; }
		public bool isSelected 
		{
			get
			{
				return fingerID.HasValue;
			}
		}

		internal int? fingerID { get; private set; }

		private void Awake()
		{
			isEnabled = true;
		}

		internal void Select(int fingerID)
		{
			if (isSelected)
				return;
			
			this.fingerID = fingerID;
			if (OnSelect != null)
				OnSelect(this, EventArgs.Empty);
		}

		internal void Deselect()
		{
			if (!isSelected)
				return;

			fingerID = null;
			if (OnDeselect != null)
				OnDeselect(this, EventArgs.Empty);
		}

		internal void Drag(Vector2 worldPosition, Vector2 deltaPosition)
		{
			if (!isSelected)
				return;
			
			if (OnDrag != null)
				OnDrag(this, new DragEventArgs(deltaPosition, worldPosition));
		}
	}
}
