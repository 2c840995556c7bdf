/*
 * Cloud storage backends; Default is 0, which is also the value of an unset field.
 */
namespace CalriNia.VeldeLin.Definitions.GeneralCloudService
{
    public enum PreferredCloudBackend
    {
        Default,
        AWS,
        AWSAndGoogleStorage,
        Azure,
    }
}
