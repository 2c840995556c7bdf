/*
 * Reporting values naming the immersive mode: AR, VR, Mixed or NA.
 */
namespace CalriNia.Assembly.Reporting.Enums
{
    public enum ImmersiveMode
    {
        AR,
        VR,
        Mixed,
        NA
    }
}
