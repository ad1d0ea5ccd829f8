/// <summary>
/// Sides run clockwise from TOP, with int values TOP 0, RIGHT 1, BOTTOM 2 and LEFT 3.
/// </summary>
public enum RectangleSides { TOP, RIGHT, BOTTOM, LEFT };
