/*
 * Carries one drag step's delta and world position as read-only values; the constructor takes the
 * delta first.
 */
using System;
using UnityEngine;

namespace InputSystem {
    public class DragEventArgs : EventArgs {
        public Vector2 worldPosition { get; private set; }
        public Vector2 deltaPosition { get; private set; }

        public DragEventArgs(Vector2 deltaPosition, Vector2 worldPosition) {
            this.deltaPosition = deltaPosition;
            this.worldPosition = worldPosition;
        }
    }
}
