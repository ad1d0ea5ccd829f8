/*
 * Mutable integer 2D point with + and - against other points, plus mixed operators with Unity's
 * Vector2 that return float Vector2 results.
 */
using UnityEngine;

public class Point {
	private int mX;
	private int mY;

	public Point (int x, int y) {
		mX = x;
		mY = y;
	}

	/// <summary>
	/// The getter returns a new Point, so changing the copy leaves this one alone; the setter
	/// copies coordinates rather than keeping the reference.
	/// </summary>
	public Point PointValue {
		get {
			return new Point(mX, mY);
		}
		set {
			mX = value.x;
			mY = value.y;
		}
	}

	public int x {
		get {
			return mX;
		}
		set {
			mX = value;
		}
	}

	public int y {
		get {
			return mY;
		}
		set {
			mY = value;
		}
	}

	public override string ToString () {
		return "[" + mX + "," + mY + "]";
	}

	public static  Point operator -(Point v1, Point v2) {
		return new Point(v1.x - v2.x, v1.y - v2.y);  
	}

	public static  Point operator +(Point v1, Point v2) {
		return new Point(v1.x + v2.x, v1.y + v2.y);  
	}

	/// <summary>
	/// Mixed results keep fractions; for example, Vector2(1.5, 2) minus Point(1, 1) gives (0.5, 1).
	/// </summary>
	public static  Vector2 operator -(Vector2 v1, Point v2) {
		return new Vector2(v1.x - v2.x, v1.y - v2.y);  
	}

	public static  Vector2 operator -(Point v1, Vector2 v2) {
		return new Vector2(v1.x - v2.x, v1.y - v2.y);  
	}

	public static  Vector2 operator +(Point v1, Vector2 v2) {
		return new Vector2(v1.x + v2.x, v1.y + v2.y);  
	}
}
