/// <summary>
/// A mutable value type, so copies are independent, and default leaves both x and y at zero.
/// </summary>
public struct SizeIntStruct
{
    public int x;
    public int y;
}
