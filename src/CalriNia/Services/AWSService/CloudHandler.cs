/*
 * Loads a shared cloud configuration for an application running on an EC2 instance, using the
 * instance's own tags to choose what to read. LoadCloudConfigurationAsync calls ReadS3ObjectAsync,
 * which names the S3 bucket from the AWS_ENVIRONMENT tag and returns the text of
 * cloud-config.json. The loader parses that text into CloudConfiguration and picks a CloudSettings
 * entry using the AWS_REGION tag. GetAwsBucketCredentialsAsync must run after a successful load,
 * because it copies the bucket prefix and the clientid tag into a caller-supplied
 * BucketCredentials. Failures are logged rather than thrown.
 */
using System;
using System.Threading.Tasks;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Util;
using CalriNia.VeldeLin.Definitions.Serialization;
using Newtonsoft.Json.Linq;
using Filter = Amazon.EC2.Model.Filter;




namespace CalriNia.Services.AWSService
{
    public class CloudHandler
    {
        /// <summary>
        /// EC2 DescribeTags filter name that restricts results to tags on one resource, here the
        /// current instance ID.
        /// </summary>
        private const string RESOURCE_ID = "resource-id";
        private const string CLIENT_ID = "clientid";
        public CloudConfiguration CloudConfiguration;
        public CloudHandler()
        {
           
        }
        /// <summary>
        /// Assigns a fresh CloudConfiguration before reading, so once the task completes, callers
        /// see either newly read values or null, never the previous load's values; null means the
        /// read was empty or an exception occurred.
        /// </summary>
        public async Task LoadCloudConfigurationAsync()
        {
            try
            {
                this.CloudConfiguration = new CloudConfiguration();

                string configjson = await ReadS3ObjectAsync();

                // ReadS3ObjectAsync returns an empty string instead of throwing when the tags or
                // the S3 object cannot be read, so an empty result is the failure signal here.
                if (string.IsNullOrEmpty(configjson))
                {
                    UnityEngine.Debug.LogError("Something went wrong we have received and empty cloud-config we will try again");
                    this.CloudConfiguration = null;
                    return;
                }
                
                JObject configJsonObject = JObject.Parse(configjson);

                if (string.IsNullOrEmpty(configjson))
                {
                    UnityEngine.Debug.LogError("Something went wrong we have received and empty cloud-config");
                    this.CloudConfiguration=null;
                    return;
                }

                // A missing key makes SelectToken return null, and the string.Empty fallback
                // converts implicitly to a JValue, so absent fields become empty strings instead
                // of throwing; for example, a config without TurnUsername leaves TurnUsername as
                // "".
                this.CloudConfiguration.S3BucketPrefix = (configJsonObject.SelectToken("S3BucketPrefix") ?? string.Empty).Value<string>();
                this.CloudConfiguration.TurnUsername = (configJsonObject.SelectToken("TurnUsername") ?? string.Empty).Value<string>();
                this.CloudConfiguration.TurnCredential = (configJsonObject.SelectToken("TurnCredential") ?? string.Empty).Value<string>();
                this.CloudConfiguration.QueueOwnerAWSAccountId = (configJsonObject.SelectToken("QueueOwnerAWSAccountId") ?? string.Empty).Value<string>();
                
                string awsRegion = "";
                string instanceId = EC2InstanceMetadata.InstanceId;
                AmazonEC2Client ec2Client = new AmazonEC2Client();
                DescribeTagsRequest describeTagsRequest = new DescribeTagsRequest
                {
                    Filters = new System.Collections.Generic.List<Filter>
                {
                    new Filter {
                        Name = RESOURCE_ID,
                        Values = new System.Collections.Generic.List<string> { instanceId }
                    }
                }
                };

                DescribeTagsResponse response = await ec2Client.DescribeTagsAsync(describeTagsRequest);
                // If several tags had the key AWS_REGION, the last one read would win, because the
                // loop does not stop at the first match; with no such tag, awsRegion stays empty.
                foreach (TagDescription ec2Tag in response.Tags)
                {
                    if (ec2Tag.Key == "AWS_REGION")
                    {
                        awsRegion = ec2Tag.Value;
                    }
                }

                // JSONPath filter that selects the CloudSettings array element whose InstanceId
                // field equals the AWS_REGION tag value; if none matches,
                // CloudConfiguration.CloudSettings is left unassigned and the load still completes
                // without nulling the configuration.
                JToken cloudSettingsJson = configJsonObject.SelectToken($"$.CloudSettings[?(@.InstanceId == '{awsRegion}')]");
                if (cloudSettingsJson != null)
                {
                    CloudSettings cloudSetting = UnityEngine.JsonUtility.FromJson<CloudSettings>(cloudSettingsJson.ToString());
                    this.CloudConfiguration.CloudSettings = new CloudSettings(cloudSetting);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError($"{ex}");
                this.CloudConfiguration = null;
            }
        }

        private async Task<string> ReadS3ObjectAsync()
        {
            try
            {
                string instanceId = EC2InstanceMetadata.InstanceId;
                AmazonEC2Client ec2Client = new AmazonEC2Client();
                DescribeTagsRequest describeTagsRequest = new DescribeTagsRequest
                {
                    Filters = new System.Collections.Generic.List<Filter>
                    {
                        new Filter {
                            Name = RESOURCE_ID,
                            Values = new System.Collections.Generic.List<string> { instanceId }
                        }
                    }
                };

                DescribeTagsResponse response = await ec2Client.DescribeTagsAsync(describeTagsRequest);
                System.Collections.Generic.List<TagDescription> ec2Tags = response.Tags;
                string environment = "";
                foreach (TagDescription ec2Tag in ec2Tags)
                {
                    if (ec2Tag.Key == "AWS_ENVIRONMENT")
                    {
                        environment = ec2Tag.Value;
                    }
                }
                
                // The S3 client is fixed to the US East 1 region and does not read S3Region from
                // CalriNiaAWSServiceConfiguration; the bucket name is the fixed prefix plus the
                // environment tag, so an instance without AWS_ENVIRONMENT reads from
                // multi-application-bucket itself.
                AmazonS3Client S3Client = new AmazonS3Client(RegionEndpoint.USEast1);
                GetObjectRequest s3Request = new GetObjectRequest()
                {
                    BucketName = $"multi-application-bucket{environment}",
                    Key = $"cloud-config.json"
                };
                GetObjectResponse s3Response = await S3Client.GetObjectAsync(s3Request);
                
                
                System.IO.StreamReader reader = new System.IO.StreamReader(s3Response.ResponseStream);
                    string str = await reader.ReadToEndAsync();
                    reader.Close();
                    return str;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError($"ReadS3ObjectAsync Exception : {ex}");
                return string.Empty;
            }
        }
        
        public async Task GetAwsBucketCredentialsAsync(BucketCredentials credentials)
        {
            try
            {
                // Requires LoadCloudConfigurationAsync to have completed successfully; otherwise
                // credentials is returned untouched and the only sign of it is the log entry.
                if (CloudConfiguration == null)
                {
                    UnityEngine.Debug.LogError("[GetAwsBucketCredentialsAsync] CloudConfiguration has a null reference");
                    return;
                }
                
                string instanceId = EC2InstanceMetadata.InstanceId;
                System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string> { instanceId };

                // Create a filter to retrieve the tags associated with the instance
                Filter instanceIdFilter = new Filter
                {
                    Name = RESOURCE_ID,
                    Values = values
                };

                System.Collections.Generic.List<Filter> filters = new System.Collections.Generic.List<Filter> { instanceIdFilter };

                DescribeTagsRequest describeTagsRequest = new DescribeTagsRequest
                {
                    Filters = filters
                };

                // Retrieve the tags for the EC2 instance
                AmazonEC2Client ec2Client = new AmazonEC2Client();
                DescribeTagsResponse describeTagsResponse = await ec2Client.DescribeTagsAsync(describeTagsRequest);

                // Iterate through the retrieved tags to find the client id value
                string clientId = "";
                foreach (TagDescription tag in describeTagsResponse.Tags)
                {
                    if (tag.Key == CLIENT_ID)
                    {
                        clientId = tag.Value;
                        // Unlike the AWS_REGION and AWS_ENVIRONMENT loops, this one stops at the
                        // first clientid tag; with no such tag, AwsUserId is set to an empty
                        // string.
                        break;
                    }
                }

                // Assign the client id and the bucket prefix
                credentials.AwsUserId = clientId;
                credentials.S3BucketPrefix = CloudConfiguration.S3BucketPrefix;
            }
            catch (Exception e)
            {
                // Only the exception message is logged, and the method returns normally, so the
                // completed task alone does not tell a failed lookup from a successful one.
                UnityEngine.Debug.LogError(e.Message);
            }
        }
    }
}
