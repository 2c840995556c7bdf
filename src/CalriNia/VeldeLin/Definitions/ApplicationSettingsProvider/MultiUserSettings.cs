/*
 * Holds five integer port settings as public fields with no checks; any field left unset stays
 * zero.
 */
namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
  public class MultiUserSettings
  {
    public int ConnectionPort;
    public int ConnectionPortMax;
    public int BroadCastPort;
    public int FileRangeMin;
    public int FileRangeMax;
  }
}
