namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
  /// <summary>
  /// Constand strings which are used to access the properties of instances, e.g. such as 
  /// specifying a ge name or a category.
  /// </summary>
  public static class SettingConsts
  {
    #region CATEGORIZED
    /// <summary>
    /// Multiuser (operations / configurations)
    /// </summary>
    /// <remarks>
    /// This catetory holds settings about multiuser-related configurations,
    /// e.g. terminal configurations, default port, and similar settings.
    /// </remarks>
    public const string SETTINGS_CATEGORY_MULTIUSER = "MultiUser";

    /// <summary>
    /// Port for broadcast answer
    /// </summary>
    /// <remarks>The port to send responses over the network with.</remarks>
    public const string SETTINGS_KEY_BROADCAST_PORT = "BroadcastPort";

    /// <summary>
    /// Port for sending client messages (e.g. Gametime)
    /// </summary>
    /// <remarks>The port to receive messages from the network over.</remarks>
    public const string SETTINGS_KEY_CONNECTION_PORT = "ConnectionPort";

    /// <summary>
    /// Automatically accept incoming connection requests.
    /// </summary>
    public const string SETTINGS_KEY_AUTO_ACCEPT_JOIN_REQUESTS = "AutoAcceptConnectionRequests";

    /// <summary>
    /// Maximum number of ports which are occupied by multiple app instances.
    /// </summary>
    /// <remarks>The connection port is multiple times occupied by the connection port.</remarks>
    public const string SETTINGS_KEY_MAX_MULTI_INSTANCE_CONNECTION_PORT = "MaxPortMultiInstances";

    /// <summary>
    /// Lower and upper bound of the port range used for file sharing.
    /// </summary>
    public const string SETTINGS_KEY_MIN_FILE_RANGE_PORT = "MinSharingPort";
    /// <summary>
    /// Min and max of the sharing port range are independent keys, so nothing here enforces min not
    /// exceeding max.
    /// </summary>
    public const string SETTINGS_KEY_MAX_FILE_RANGE_PORT = "MaxSharingPort";
    #endregion CATEGORIZED

    /// <summary>
    /// Show welcome panel at start, defines the last selected setting of the user selection.
    /// </summary>
    /// <remarks>This proeprty is going to be used by the WelcomePanel, making this
    /// available as a constant string for the future.</remarks>
    public const string SHOW_WELCOME_PANEL_AT_START = "ShowWelcomePanel";
    /// <summary>
    /// Key for the flag that controls whether the version checker panel is shown.
    /// </summary>
    public const string SHOW_VERSION_CHECKER_PANEL = "ShowVersionChecker";

    /// <summary>
    /// Last available version which was available since the last check which was performed during Initialization.
    /// </summary>
    public const string LAST_AVAILABLE_APP_VERSION = "LastAvailableVersionId";
    
    /// <summary>
    /// Licensing is roaming and thus not attached to a specific machine (e.g. Terminal).
    /// </summary>
    /// <remarks>Description see name.</remarks>
    public const string SETTINGS_KEY_LICENSING_IS_ROAMING = "IsRoamingAllowed";
    
    /// <summary>
    /// The total and final license expiration date.
    /// </summary>
    /// <remarks>Description see name.</remarks>   
    public const string SETTINGS_KEY_LICENSING_SPACE_LICENSE_TOTAL_EXPIRES_DATE = "SpaceLicenseTotalExpiresDate";
    
    /// <summary>
    /// The licensing server name.
    /// </summary>
    /// <remarks>Description see name.</remarks>    
    public const string SETTINGS_KEY_LICENSING_LICENSING_SERVER_NAME = "LicensingServerName";

    // ================== GET ALL CONSTANTS STUFF =================== //

    /// <summary>
    /// Returns an array of all constant string values.
    /// </summary>
    /// <param name="value">Readonly constant property</param>
    /// <returns>Readonly constant property values.</returns>
    public static string[] GetConstants(string value)
    {
      // A new array is built on each call, so callers may modify it without affecting the
      // constants. It mixes the category name with the keys. Any constant added above must also be
      // listed here, or it will be missing from the returned set.
      return new[]
      {
        SETTINGS_CATEGORY_MULTIUSER,
        SETTINGS_KEY_BROADCAST_PORT,
        SETTINGS_KEY_CONNECTION_PORT,
        SETTINGS_KEY_AUTO_ACCEPT_JOIN_REQUESTS,
        SETTINGS_KEY_MAX_MULTI_INSTANCE_CONNECTION_PORT,
        SETTINGS_KEY_MIN_FILE_RANGE_PORT,
        SETTINGS_KEY_MAX_FILE_RANGE_PORT,
        SHOW_WELCOME_PANEL_AT_START,
        SHOW_VERSION_CHECKER_PANEL,
        LAST_AVAILABLE_APP_VERSION,
        SETTINGS_KEY_LICENSING_IS_ROAMING,
        SETTINGS_KEY_LICENSING_SPACE_LICENSE_TOTAL_EXPIRES_DATE,
        SETTINGS_KEY_LICENSING_LICENSING_SERVER_NAME
      };
    }
  }
} // end of namespace
