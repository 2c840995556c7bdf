/*
 * Serializable data holders for cloud configuration. CloudConfiguration nests a CloudSettings,
 * which can be copied field by field through its copy constructor. BucketCredentials derives a
 * bucket name from its two parts.
 */
using System;

namespace CalriNia.VeldeLin.Definitions.Serialization
{
    [Serializable]
    public class CloudConfiguration
    {
        public string S3BucketPrefix;
        public string TurnUsername;
        public string TurnCredential;
        public string QueueOwnerAWSAccountId;
        public CloudSettings CloudSettings;
    }


    [Serializable]
    public class CloudSettings
    {
        public string InstanceId;
        public string MultiUserBucketName;
        public string TurnUrl;
        public string QueueOwnerAWSAccountId;

        public CloudSettings()
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="sentConfig"> sent Cloud Settings, these are copied into this new instance</param>
        public CloudSettings(CloudSettings sentConfig)
        {
            // Copies the four string references one by one.
            InstanceId = sentConfig.InstanceId;
            MultiUserBucketName = sentConfig.MultiUserBucketName;
            TurnUrl = sentConfig.TurnUrl;
            QueueOwnerAWSAccountId = sentConfig.QueueOwnerAWSAccountId;
        }
    }

    public class BucketCredentials
    {
        /// <summary>
        /// Rebuilt on every read: AwsUserId "abc" and prefix "-data" give "abc-data". With both
        /// fields left at their empty defaults, the result is empty.
        /// </summary>
        public string BucketName => AwsUserId + S3BucketPrefix;

        public string AwsUserId = "";

        public string S3BucketPrefix = "";
    }
}
