using System;

namespace InputSystem
{
	/// <summary>
	/// Something the finger selects, drags and lets go of.
	/// </summary>
	public interface ISelectable
	{
		event EventHandler OnSelect;
		event EventHandler OnDeselect;
		event EventHandler<DragEventArgs> OnDrag;
	}
}
