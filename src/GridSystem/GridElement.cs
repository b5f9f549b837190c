/*
 * Tracks which GridBlock holds this element and raises events when the element is placed on a
 * block or taken off it.
 */
using System;
using UnityEngine;

namespace GridSystem {
    public class GridElement : MonoBehaviour {
        private GridBlock _gridBlock;
        public GridBlock gridBlock  {
            get {
                return  _gridBlock;
            }
            internal set {
                // Placed fires before the field changes, and only when going from no block to a
                // block. Removed fires after the field is cleared. A direct move between two
                // blocks raises neither.
                if (_gridBlock != value) {
                    if (_gridBlock == null && value != null && OnElementPlaced != null) {
                        OnElementPlaced(this, EventArgs.Empty);
                    }
                    
                    _gridBlock = value;
                    if (_gridBlock == null && OnElementRemoved != null) {
                        OnElementRemoved(this, EventArgs.Empty);
                    }
                }
            }
        }

        public event EventHandler OnElementRemoved;
        public event EventHandler OnElementPlaced;
    }
}
