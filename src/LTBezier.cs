/*
 * Models a cubic Bezier curve so callers can sample it evenly along its length. The constructor
 * measures the curve by summing chord lengths between sampled points into a cumulative table.
 * point then reparameterizes through that table, so equal steps of t cover roughly equal distance.
 */
using UnityEngine;

/// <summary>
/// Creates a Bezier used for animating a path
/// </summary>
public class LTBezier
{
  public float length;
	private Vector3 a;
	private Vector3 aa;
	private Vector3 bb;
	private Vector3 cc;
	private float len;
	private float[] arcLengths;
	
  public LTBezier( Vector3 a, Vector3 b, Vector3 c, Vector3 d, float precision ){
    this.a = a;
		this.aa = (-a + 3*(b-c) + d);
		this.bb = (3*(a+c) - 6f*b);
		this.cc = (3 * (b-a));
    len = 1.0f / precision;
		arcLengths = new float[(int)len + 1];
		arcLengths[0] = 0;
		
		Vector3 ov = a;
		Vector3 v;
		float clen = 0.0f;
		for( int i = 1; i <= len; i++ ) {
			v = bezierPoint(i * precision);
			clen += (ov - v).magnitude;
			this.arcLengths[i] = clen;
			ov = v;
		}
		this.length = clen;
  }

  private float map( float u ) {
		float targetLength = u * arcLengths[(int)len];
		int low = 0;
		int high = (int)len;
		int index = 0;
		while (low < high) {
			index = low + (int)(((float)(high - low) / 2f));
			if (arcLengths[index] < targetLength) {
				low = index+1;
			}else{
				high = index;
			}
		}
		if (arcLengths[index] > targetLength){
			index--;
		}
		if (index < 0){
			index = 0;
		}

		// Interpolates between the bracketing samples. For example, with len 10, index 3 and the
		// target halfway between arcLengths[3] and arcLengths[4], the result is 3.5 / 10 = 0.35.
		return (index + (targetLength-arcLengths[index]) / (arcLengths[index+1]-arcLengths[index])) / len;
	}

  private Vector3 bezierPoint(float t){
    return ((aa * t + bb) * t + cc) * t + a;
  }
  
  public Vector3 point( float t ) {
		return bezierPoint( map(t));
	}
}
