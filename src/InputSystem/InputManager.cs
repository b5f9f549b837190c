/*
 * Turns screen touches into drag sessions on Selectable objects. Update calls DetectTouches, which
 * raycasts in 2D from the camera. When a new touch hits an enabled, unselected Selectable, it
 * starts a coroutine that calls Select, forwards Drag while the finger moves, and calls Deselect
 * when the finger lifts. A similar editor-only path does the same for the left mouse button.
 * _isTrackingFinger keeps touch tracking to one finger at a time.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

namespace InputSystem
{
	public class InputManager : MonoBehaviour
	{
		public Camera camera;
		public float raycastDistance;

		public bool isEnabled = true;

		/// <summary>
		/// Set for the whole run of TouchSelectionLoop; DetectTouches ignores new touches until it
		/// is cleared.
		/// </summary>
		private bool _isTrackingFinger;

		private void Update()
		{
			if (isEnabled)
			{
				DetectTouches();
			}
		}

		/// <summary>
		/// The Conditional attribute removes every call to this method outside editor builds.
		/// </summary>
		[System.Diagnostics.Conditional ("UNITY_EDITOR")]
		private void DetectMouse()
		{
			if (Input.GetMouseButtonDown(0)) {
				Ray ray = camera.ScreenPointToRay(Input.mousePosition);
				RaycastHit2D hit2d = Physics2D.Raycast(ray.origin, ray.direction, raycastDistance);

				if (hit2d.collider != null)
				{
					Selectable selected = hit2d.collider.GetComponent<Selectable>();
					if (selected == null)
						return;
					if (!selected.isEnabled)
						return;
					if (selected.isSelected)
						return;

					StartCoroutine(MouseSelectionLoop(selected));
				}
			}
		}

		/// <summary>
		/// Calls to this method, including the one in Update, are compiled only for Android or iOS
		/// builds.
		/// </summary>
		[System.Diagnostics.Conditional ("UNITY_ANDROID")]
		[System.Diagnostics.Conditional ("UNITY_IOS")]
		private void DetectTouches()
		{
			if (Input.touchCount > 0 && !_isTrackingFinger) // only one finger
			{
				// Only touches that began this frame can start a drag; fingers already down are
				// skipped.
				var touchBeganQuery = Input.touches.Where(t => t.phase == TouchPhase.Began);
				if (touchBeganQuery.Count() == 0)
					return;

				foreach (Touch touch in touchBeganQuery)
				{
					Ray ray = camera.ScreenPointToRay(touch.position);
					RaycastHit2D hit2d = Physics2D.Raycast(ray.origin, ray.direction, raycastDistance);

					if (hit2d.collider != null)
					{
						Selectable selected = hit2d.collider.GetComponent<Selectable>();
						// These checks return rather than continue, so a failed hit ends the
						// search for this frame and later began touches are not tried.
						if (selected == null)
							return;
						if (!selected.isEnabled)
							return;
						if (selected.isSelected)
							return;

						StartCoroutine(TouchSelectionLoop(selected, touch.fingerId));
						// Stops after the first drag starts, so one touch is claimed per frame.
						break;
					}
				}
			}
		}

		private IEnumerator MouseSelectionLoop(Selectable selectable)
		{
			selectable.Select(0);

			Vector3 previousMousePosition = Input.mousePosition;
			while (!Input.GetMouseButtonUp(0))
			{
				// The delta is in screen pixels, while the position passed with it is converted to
				// world space.
				Vector3 deltaPosition = Input.mousePosition - previousMousePosition;
				Vector3 worldPosition = camera.ScreenToWorldPoint(Input.mousePosition);

				selectable.Drag(worldPosition, deltaPosition);
				previousMousePosition = Input.mousePosition;

				yield return null;
			}

			// Runs only after the button is released; this loop does not watch isEnabled.
			selectable.Deselect();
		}

		private IEnumerator TouchSelectionLoop(Selectable selectable, int fingerID)
		{
			_isTrackingFinger = true;

			selectable.Select(fingerID);
			Touch touch;
			do
			{
				// Ends the drag when the tracked finger is gone or input is disabled.
				if (Input.touches.Length == 0)
					break;

				if (!isEnabled)
					break;

				// Finger IDs stay the same for one finger across frames, so the tracked finger is
				// found by ID and not by index.
				var matchedTouches = Input.touches.Where(t => t.fingerId == fingerID);
				if (matchedTouches.Count() == 0)
					break;

				touch = matchedTouches.First();

				// Only moved frames forward a drag; frames where the finger is stationary send
				// nothing.
				if (touch.phase == TouchPhase.Moved)
				{
					Vector3 worldPosition = camera.ScreenToWorldPoint(touch.position);
					selectable.Drag(worldPosition, touch.deltaPosition);
				}

				yield return null;
			} while (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled);

			selectable.Deselect();

			// Cleared only after Deselect, so a new touch cannot start a drag while this one is
			// ending.
			_isTrackingFinger = false;
		}
	}
}
