/*
 * Adds to the custom cloud contract one call that supplies a bucket name and an access and secret
 * key pair.
 */
namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaAWSService : ICalriNiaCustomCloudService
    {
        void SetAccessData(string bucket, string accessKey, string secretKey);
    }
}
