using UnityEngine;

public static class MathExtensions
{
	/// <summary>
	/// These swizzles zero one axis of a copy. The caller's vector is a struct, so it is left
	/// unchanged.
	/// </summary>
	public static Vector3 xz3(this Vector3 vec)
	{
		vec.y = 0;
		return vec;
	}
	public static Vector3 xy3(this Vector3 vec)
	{
		vec.z = 0;
		return vec;
	}
	public static Vector3 yz3(this Vector3 vec)
	{
		vec.x = 0;
		return vec;
	}
	public static Vector2 xz(this Vector3 vec)
	{
		return new Vector2(vec.x, vec.z);
	}
	public static Vector2 xy(this Vector3 vec)
	{
		return new Vector2(vec.x, vec.y);
	}
	public static Vector2 yz(this Vector3 vec)
	{
		return new Vector2(vec.y, vec.z);
	}
	public static Vector3 xyz(this Vector2 vec)
	{
		return new Vector3(vec.x, vec.y, 0.0f);
	}
	public static Vector2 inverse(this Vector2 vec)
	{
		return new Vector2(vec.y, vec.x);
	}
	//Constrain the given point so that it lies within the rect.
	//Returns the constrained point.
	public static Vector3 ConstrainPointToRect(this Rect r, Vector3 point)
	{
		if(point.x < r.x)
		{
			point.x = r.x;
		}
		if(point.y < r.y)
		{
			point.y = r.y;
		}
		if(point.x > r.x + r.width)
		{
			point.x = r.x+r.width;
		}
		if(point.y > r.y+r.height)
		{
			point.y = r.y+r.height;
		}
		return point;
	}
	//Returns a copy of the rect expanded so that it encompasses the given point.
	public static Rect ExpandToFit(this Rect orig, Vector2 point)
	{
		Rect r = orig;
		if(point.y > r.yMax) 
			r.yMax = point.y;
		if(point.y < r.yMin)
			r.yMin = point.y;
		if(point.x > r.xMax)
			r.xMax = point.x;
		if(point.x < r.xMin)
			r.xMin = point.x;
		return r;
	}
	/// <summary>
	/// Deflate/inflate the Rect, moving the edges inwards. Can use negative numbers to expand.
	/// </summary>
	public static Rect ShrinkTowardsCenter(this Rect orig, Vector2 dif)
	{
		orig.x += dif.x/2;
		orig.y += dif.y/2;
		orig.width -= dif.x;
		orig.height -= dif.y;
		// When the shrink exceeds the width, the width goes negative. Moving x back by half of it
		// and zeroing the width collapses the rect to its centre line.
		if(orig.width < 0)
		{
			orig.x += orig.width/2;
			orig.width = 0;
		}
		if(orig.height < 0)
		{
			orig.y += orig.height/2;
			orig.height = 0;
		}
		
		return orig;
	}

	/// <summary>
	/// Deadzone returns 0 under a certain value. This will allow it to interpolate from [min,max] to 0/1.
	/// </summary>
	public static float MovementWithDeadZone(float value, float min, float max)
	{
		// Worked example with min 0.2 and max 0.8: an input of -0.5 gives InverseLerp 0.5, signed
		// to -0.5. Anything at or below min gives 0, and anything at or above max gives ±1.
		return Mathf.InverseLerp(min,max,Mathf.Clamp01(Mathf.Abs(value))) * Mathf.Sign(value);
	}
	/// <summary>
	/// Parses whatever is INSIDE the object to a float. Useful when JSON converts ints to some other kind of number.
	/// </summary>
	public static float ParseFloat(object obj)
	{
		if(obj == null)
		{
			return 0;
		}
		// A boxed value unboxes only to its exact type, so each numeric type is checked before it
		// is cast.
		if(obj.GetType() == typeof(int))
		{
			return (int)obj;
		}
		else if(obj.GetType() == typeof(int) || obj.GetType() == typeof(long))
		{
			return (long)obj;
		}
		else if(obj.GetType() == typeof(double))
		{
			return (float)((double)obj);
		}
		else if(obj.GetType() == typeof(float))
		{
			return (float)obj;
		}
		return 0;
	}

	public static Rect Get2DBounds(this Camera cam)
	{
		var pos = cam.transform.position;
		// The orthographic size is half the view height, so a size of 5 with aspect 1.6 gives a 16
		// by 10 world-unit view.
		var size = new Vector2(cam.orthographicSize * cam.aspect * 2, cam.orthographicSize * 2);
		// The camera position is the view centre, so half the size is subtracted to get the
		// bottom-left corner of the Rect.
		var corner = pos.xy() - size/2f;
		return new Rect(corner.x, corner.y, size.x, size.y);
	}
}
