/// <summary>
/// Four units with default int values MILE 0, NAUTICALMILE 1, METER 2 and KILOMETER 3.
/// </summary>
public enum DistanceUnits { MILE, NAUTICALMILE, METER, KILOMETER };
