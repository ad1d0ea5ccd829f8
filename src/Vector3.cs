/*
 * Serializable generic holders of x, y and z fields, plus int subclasses whose constructors pass
 * their values straight to the base. Vector2<T> also has a z field and takes three values.
 */
using UnityEngine;

[System.Serializable]
public class Vector3<T>
{
	public T x;
	public T y;
	public T z;

	public Vector3(T x, T y, T z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}
}

[System.Serializable]
public class Vector2<T>
{
	public T x;
	public T y;
	public T z;

	public Vector2(T x, T y, T z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}
}

[System.Serializable]
public class GenericClassOfVector3Int : Vector3<int>
{
	public GenericClassOfVector3Int(int x, int y, int z) : base(x,y,z){ }
}

[System.Serializable]
public class GenericClassOfVector2Int : Vector2<int>
{
	public GenericClassOfVector2Int(int x, int y, int z) : base(x,y,z){ }
}
