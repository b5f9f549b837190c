using UnityEngine;

namespace GridSystem {
	public class GridBlock : MonoBehaviour {
		public Grid grid { get; private set; }
	    public IntVector2 gridPosition { get; private set; }
        public GridElement element { get; private set; }

        public bool isDisabled; // This block should not accept any elements (it's always empty)
		
        public void Init(IntVector2 gridPosition, float cubesize, float spacing, Grid grid) {
            this.grid = grid;
			this.gridPosition = gridPosition;
			
			// Add trigger to the element for drag and drop mechanism
		    BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
            // For example, size 1 with spacing 0.5 gives a collider about 1.2 wide, which closes
            // the gaps between cells.
            collider.size = new Vector2(cubesize * (1 + spacing/2.51f), cubesize * (1 + spacing/2.51f));
            
            // Adding to static batching once
			// CombineParent prevents this function to performing performance optimization that leads to crash
			StaticBatchingUtility.Combine(new GameObject[]{gameObject}, grid.gameObject);
		}

		/// <summary>
		/// Fails when already filled or disabled; on success the element is reparented and centred
		/// on this cell.
		/// </summary>
		public bool AddElement(GridElement element) {
			if (!HasElement() && !isDisabled) {
                this.element = element;
				this.element.gridBlock = this;
				this.element.transform.SetParent(transform);
				this.element.transform.localPosition = Vector3.zero;
				return true;
			}
			return false;
		}

		public void RemoveElement() {
            if (HasElement()) {
                // Clearing the back reference fires the element's removed event.
                element.gridBlock = null;
                element = null;
            }
		}

		public bool HasElement() {
            return element != null;
		}

		/// <summary>
		/// Clears the element first so its removed event fires before the cell goes.
		/// </summary>
		public void Destroy() {
			RemoveElement();
			Destroy(gameObject);
		}
	}
}
