namespace _Absorber.Core.Utility.Platform
{
    public static class PlatformFunctionsFactory
    {
        /// <summary>
        /// The platform functions for the system the app runs on. One instance is shared.
        /// </summary>
        public static IPlatformFunctions GetFunctionsClass()
        {
            return _functions ??= new StandalonePlatformFunctions();
        }

        private static IPlatformFunctions _functions;
    }
}
