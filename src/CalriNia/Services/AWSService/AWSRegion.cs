/*
 * Declares a serializable enum of AWS regions whose members take implicit integer values from zero
 * in declaration order.
 */
using System;

namespace CalriNia.Services.AWSService
{
    /// <summary>
    /// List of available AWS Regions.
    /// Source: https://docs.aws.amazon.com/general/latest/gr/rande.html
    /// </summary>
    [Serializable]
    public enum AWSRegion {
        /// <summary>
        /// USEast1 has value zero, so it is the default of any unassigned AWSRegion.
        /// </summary>
        USEast1,
        USEast2,
        USWest1,
        USWest2,
        EUNorth1,
        EUWest1,
        EUWest2,
        EUWest3,
        EUCentral1,
        EUSouth1,
        APEast1,
        APNortheast1,
        APNortheast2,
        APNortheast3,
        APSouth1,
        APSoutheast1,
        APSoutheast2,
        SAEast1,
        USGovCloudEast1,
        USGovCloudWest1,
        CNNorth1,
        CNNorthWest1,
        CACentral1,
        MESouth1,
        /// <summary>
        /// Inserting or reordering members shifts the value of every later member.
        /// </summary>
        AFSouth1
    }
}
