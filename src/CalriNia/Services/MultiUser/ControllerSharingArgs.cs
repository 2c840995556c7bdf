/*
 * Immutable bundle of the device model, the controller configuration asset and the send interval,
 * which ControllerSharingSubService.Initialize copies into its own fields.
 */
namespace CalriNia.Services.MultiUser
{
    using CalriNia.VeldeLin.Definitions.PlatformProvider;

    /// <summary>
    /// Arguments used to initialize the <see cref="ControllerSharingSubService"/>
    /// </summary>
    public class ControllerSharingArgs
    {
        public DeviceModel DeviceModel { get; }

        public ControllerSharingDeviceConfiguration DeviceConfiguration { get; }

        /// <summary>
        /// Seconds between controller sends; ControllerSync turns it into an interpolation rate of
        /// 1 / SendRate, so 0.2 gives 5.
        /// </summary>
        public float SendRate { get; }

        public ControllerSharingArgs(DeviceModel deviceModel,
                                     ControllerSharingDeviceConfiguration deviceConfiguration,
                                     float sendRate)
        {
            DeviceModel = deviceModel;
            DeviceConfiguration = deviceConfiguration;
            SendRate = sendRate;
        }
    }
}
