using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game;
using UnityEngine;

namespace GridSystem {
    public class Grid : MonoBehaviour {
		public int gridSize { get; private set; }

		/// <summary>
		/// Margin width in cells, used for GetMaxMargin.
		/// </summary>
		private const int MIN_MARGIN_BLOCK_SIZE = 7; // Board's empty surrounding area define by this thing
        private IBoard board;

		private GridBlock[][] gridBlocks;

		private float leftmost;
		private float topmost;
		private float cubesize;
		private float spacing;
		private float minMargin;

		/// <summary>
		/// Start at the extremes so the first cell sets every bound.
		/// </summary>
		private int minLeft = Int32.MaxValue;
		private int minTop = Int32.MaxValue;
		private int maxRight = Int32.MinValue;
		private int maxBottom = Int32.MinValue;

		public void Init(int gridSize, IBoard parent) {
			board = parent;
            cubesize = parent.cubeSize;
            spacing = parent.spacing;
			this.gridSize = gridSize;

			// Initialize 2D array
			gridBlocks = new GridBlock[gridSize][];
			for(int i = 0; i < gridSize; i++) {
				gridBlocks[i] = new GridBlock[gridSize];
			}
			
			// Calculate start position
            calculatePositions();
			drawBase();
		}

        public GridBlock GetGridBlockAtPosition(Vector2 position) {
            // Starts in front of the board and casts toward positive z so every block under the
            // point is hit.
            Vector3 origin = new Vector3(position.x, position.y, -10);
            Vector3 direction = new Vector3(0, 0, 1);
            
            RaycastHit2D[] hits = Physics2D.RaycastAll(origin, direction, 100);
            
            foreach (RaycastHit2D hit in hits) {
                GridBlock gridBlock = hit.transform.GetComponent<GridBlock>();
                
                if (gridBlock != null) {
                    float distance = (gridBlock.transform.position - new Vector3(position.x, position.y)).magnitude;
                    // Also requires the block centre within 1.5 units so edge hits on a neighbour
                    // are rejected.
                    if (distance < 1.5f) {
                        return gridBlock;
                    }
                }
            }

		    return null;
        }

		public GridBlock GetGridBlockAtGridPosition(IntVector2 gridPosition) {
			// Arrays are indexed row first, so y comes before x.
			return gridBlocks[gridPosition.y] [gridPosition.x];
		}

		/// <summary>
		/// Method used by GridBlocks to determine the realative grid position
		/// </summary>
		public bool IsOnGrid(int x, int y) {
			return (x >= 0 && y >= 0 && x < gridSize && y < gridSize);
		}

		public float GetMaxMargin() {
			return Mathf.Max(new[] {Mathf.Abs(topmost), Mathf.Abs(leftmost), minMargin});
		}
		
		public float GetTopPosition() {
			return topmost;
		}

		public float GetLeftPosition() {
			return leftmost;
		}

		public GridBlock[][] GetGridBlocks() {
			return gridBlocks;
		}

		public IBoard GetBoard() {
			return board;
		}

		public void Destroy() {
			for (int i = 0; i < gridBlocks.Length; ++i) {
				for (int j = 0; j < gridBlocks[i].Length; ++j) {
					if (gridBlocks[i][j] != null) {
						gridBlocks[i][j].Destroy();
					}
				}	
			}
		}

		private void calculatePositions() {
			// First we need to calculate GridBlock position to draw inside the scene dynamically.
			// Using total size of grid (cubesize, spacing) and their position inside the gridBlocks array.

			// Step 1: Find the boundary rectangle where all blocks are inside
            
            // First create a grid rect
			for (int i = 0; i < gridSize; i++) {
				// On a full square grid this always gives 0 to gridSize minus 1 in both axes.
				for (int j = 0; j < gridSize; j++) {
				    if (j < minLeft) {
				        minLeft = j;
				    }
				    if (j > maxRight) {
				        maxRight = j;
				    }
				    if (i < minTop) {
				        minTop = i;
				    }
				    if (i > maxBottom) {
				        maxBottom = i;
				    }
				}
			}

		    int columns = (maxRight - minLeft) + 1;
		    int rows = (maxBottom - minTop) + 1;
            
			// For example, 3 rows of size 1 with spacing 0.1 give 3 plus 0.2, which is 3.2.
			float fullHeight = rows * cubesize + (rows - 1) * spacing;
			float fullWidth = columns * cubesize + (columns - 1) * spacing;

			// Create margin around the playable area in the board.
			minMargin = ((MIN_MARGIN_BLOCK_SIZE * cubesize) + ((MIN_MARGIN_BLOCK_SIZE - 1) * spacing)) / 2.0f;

			// Step 2: Calculate positions of blocks
			leftmost = -fullWidth/2;
			topmost = fullHeight/2;
		}

		public static Vector3 GetPositionForGridIndex(int x, int y, float left, float top, float cubesize, float spacing) {
			// y grows downward: each row moves down from top by one cell pitch.
			return new Vector3(left + x * (cubesize + spacing) + cubesize / 2, top - y * (cubesize + spacing) - cubesize / 2, 0);
		}

		/// <summary>
		/// Draws the base for each block. This should also add spacing.
		/// </summary>
		private void drawBase() {
			for (int i = 0; i < gridSize; i++) {
				for (int j = 0; j < gridSize; j++) {
					// Calculate the GridBlocks position
					GameObject gridBase = (GameObject)Instantiate(Resources.Load("GridBase"),
						GetPositionForGridIndex(j - minLeft, i - minTop, leftmost, topmost, cubesize, spacing), Quaternion.identity);

					gridBase.transform.parent = gameObject.transform;

				    GridBlock gridBlock = gridBase.AddComponent<GridBlock>(); // Add GridBlock component
					gridBlock.Init(new IntVector2(j, i), cubesize, spacing, this);
					gridBlocks[i][j] = gridBlock;
				}
			}
		}

        /// <summary>
        /// Returns list of grid positions that are empty and usable for piece generation purposes.
        /// </summary>
        /// <param name="count"></param>
        public List<IntVector2> GetEmptyPosition(int count = 1) {
			// Flattens the grid blocks and queries non-filled ones
			List<IntVector2> emptyBlocks = new List<IntVector2>();
			for(int i = 0; i < gridBlocks.Length; i++) {
				for (int j = 0; j < gridBlocks[i].Length; j++) {
					if (gridBlocks[i][j] != null && !gridBlocks[i][j].HasElement()) {
						emptyBlocks.Add(new IntVector2(gridBlocks[i][j].gridPosition.x, gridBlocks[i][j].gridPosition.y));
					}
				}
			}

			// Try to find an empty position to fill with piece
			List<IntVector2> res = new List<IntVector2>();
			// Stops when res has every empty cell, so asking for more than there are returns
			// fewer, never loops forever.
			for(int i = 0; i < count && res.Count < emptyBlocks.Count; i++) {
				// We always want a unique position
				IntVector2 pos = emptyBlocks[UnityEngine.Random.Range(0, emptyBlocks.Count)];
				if (!res.Contains(pos)) {
					res.Add(pos);
				} else {
					// Retries a duplicate pick without counting it.
					i--;
				}
			}

			return res;
		}

		private int getMedianX(List<GridBlock> blocks) {
			int sum = 0;
			foreach(GridBlock b in blocks) {
				sum += b.gridPosition.x;
			}

			return Mathf.RoundToInt(sum / (float)blocks.Count);
		}

		private int getMedianY(List<GridBlock> blocks) {
			int sum = 0;
			foreach(GridBlock b in blocks) {
				sum += b.gridPosition.y;
			}

			return Mathf.RoundToInt(sum / (float)blocks.Count);
		}

		public Vector3 GetGridWorldPosition(int row, int column) {
			return gridBlocks[row][column].gameObject.transform.position;
		}

        /// <param name="arr">Two dimensional string array of empty spots. Each string must have the same length and should at most be equal to the gridSize.</param>
		/// <returns>List of rects. The center of each rect lies on empty grid blocks.</returns>
		public List<Rect> GetGridBlockWorldRects(String[] arr) {
			List<Rect> ret = new List<Rect>();
			for (int i = 0; i < gridBlocks.Length; i++) {
				// arr must have at least one string per grid row.
				if (i >= arr.Length) {
					throw new Exception("Board highlight array height error!");
				}
				
				char[] currLine = arr[i].ToCharArray();
				for (int j = 0; j < gridBlocks[i].Length; j++) {
					if (j >= currLine.Length) {
						throw new Exception("Board highlight array width error!");
					}
					
					// A space marks a cell to highlight; any other character skips it.
					if (gridBlocks[i][j] != null && currLine[j] == ' ') {
						Vector3 pos = GetGridWorldPosition(i, j);
						Rect rect = new Rect(pos.x, pos.y, cubesize, cubesize);
						ret.Add(rect);
					}
				}
			}
			return ret;
		}
	}
}
