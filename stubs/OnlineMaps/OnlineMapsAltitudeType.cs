// Stand-in for Infinity Code Online Maps' OnlineMapsAltitudeType (map plug-in): whether a marker altitude is above ground or absolute.
public enum OnlineMapsAltitudeType
{
    relative,
    absolute
}
