/*
 * Stores grid positions as parallel x and y int arrays; the positions property zips them into
 * IntVector2 values and splits assigned ones back.
 */
using UnityEngine;

public class FixedGridPosition : MonoBehaviour {
    public int[] x;
    public int[] y;

    public IntVector2[] positions {
        get {
            // Sized by x, so y must be at least as long.
            IntVector2[] positions = new IntVector2[x.Length];
            for (int i = 0; i < x.Length; i++) {
                positions[i] = new IntVector2(x[i], y[i]);
            }
            return positions;
        }
        set {
            x = new int[value.Length];
            y = new int[value.Length];
            
            for (int i = 0; i < value.Length; i++) {
                x[i] = value[i].x;
                y[i] = value[i].y;
            }
        }
    }
}
