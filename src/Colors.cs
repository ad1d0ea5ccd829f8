/// <summary>
/// Twenty-one colour names in alphabetical order, with default int values from aqua at 0 to yellow
/// at 20.
/// </summary>
public enum Colors
{
    aqua, black, blue, brown, cyan,
    darkblue, fuchsia, green, grey,
    lightblue, lime, magenta, maroon,
    navy, olive, purple, red, silver,
    teal, white, yellow
}
