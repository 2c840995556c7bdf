namespace _Absorber.Core.HttpClient
{
    /// <summary>
    /// Makes the HTTP clients handed out by AbsHttpClient.GetClient; the factory set on the
    /// AbsHttpClientInjector asset decides which client the app uses.
    /// </summary>
    public interface IAbsHttpClientFactory
    {
        IAbsHttpClient CreateClient();
    }
}
