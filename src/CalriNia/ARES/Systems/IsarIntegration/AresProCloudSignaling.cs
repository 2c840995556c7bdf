/*
 * Runs the signaling side of a peer connection for an app hosted on an EC2 instance, with AWS
 * services carrying the messages. Starting it loads the cloud configuration, then reads this
 * instance's tags to find its SQS queue, DynamoDB tables and client id, and opens an HTTP listener
 * on port 9999. SDP and ICE messages from the remote side arrive as POST bodies on that listener,
 * while outgoing SDP and ICE messages are posted to the SQS queue. Connection-state changes write
 * a status flag to DynamoDB and arm or cancel two timers. When either timer fires, logs, crash
 * files and user settings are uploaded to S3, the billing end time is written, and the tables,
 * queue and the instance itself are removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.SQS;
using Amazon.SQS.Model;
using Amazon.Util;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Isar.Native;
using CalriNia.Isar.Signaling;
using UnityEngine;
using CloudHandler = CalriNia.Services.AWSService.CloudHandler;
using Message = Amazon.SQS.Model.Message;
using Timer = System.Timers.Timer;
using Filter = Amazon.EC2.Model.Filter;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// Subclass of Signaling whose overrides (Start, Stop, ConnectionChanged, SendSdp,
    /// SendIceCandidate) hand all work to the AWS members below; the shared fields are filled in
    /// stages by tag reads and queue lookups.
    /// </summary>
    public class AresProCloudSignaling : Signaling
    {
        public int SignalingPort;
        
        // ---------------- AWS ---------------
        private string _awsSqsName;
        /// <summary>
        /// Cleared whenever the queue URL is resolved and on every Connected transition, so each
        /// session starts with an empty list.
        /// </summary>
        private readonly List<string> _awsMessageList = new List<string>();
        /// <summary>
        /// Turns outgoing SDP and ICE data into the text payload; SendOfferAsync and
        /// SendIceCandidateAsync add a one-letter prefix to its output.
        /// </summary>
        private readonly AresCloudXmlWriter _aresCloudXmlWriter = new AresCloudXmlWriter();
        /// <summary>
        /// Resolved again on each call to SaveSettingsToBucketAsync rather than once at
        /// construction.
        /// </summary>
        private ICalriNiaUserManagementService _userManagementService;

        /// <summary>
        /// Set by SqsRequestAsync and set again in DeleteInstanceAsync; SendAsync and
        /// DeleteMessageAsync post to and read from this URL.
        /// </summary>
        private string _awsSqsUrl;
        /// <summary>
        /// Replaced with a new client by SqsRequestAsync, DeleteMessageAsync and
        /// DeleteInstanceAsync, so the last one created is the one SendAsync uses.
        /// </summary>
        private AmazonSQSClient _awsSqsClient;
        /// <summary>
        /// Name of the instance-level table, read from the DYNAMO_DB_NAME tag; the status, billing
        /// lookup and delete calls all use it.
        /// </summary>
        private string _awsTableName;
        /// <summary>
        /// Read from the clientid tag; it is the userId key in both tables and the first part of
        /// every S3 bucket name and log key.
        /// </summary>
        private string _awsUserId;
        /// <summary>
        /// Filled from instance metadata each time it is needed, not cached between uses.
        /// </summary>
        private string _awsInstanceId;

        /// <summary>
        /// Used only to terminate this instance at the end of DeleteInstanceAsync.
        /// </summary>
        private AmazonEC2Client _awsClientInstance;
        /// <summary>
        /// Incoming signaling endpoint; Listen replaces it, Stop closes it and sets it to null.
        /// </summary>
        private HttpListener _awsHttpListener;

        /// <summary>
        /// Increases by one per sent message and forms the first part of the SQS deduplication id.
        /// </summary>
        private int _awsMessageCounter;
        /// <summary>
        /// Filled from the currentActivityId attribute and used as the key when writing the billing
        /// end time.
        /// </summary>
        private string _awsActivityId;
        private bool _receivedSdp;
        /// <summary>
        /// Armed on each Disconnected transition; if it fires before a Connected transition cancels
        /// it, the instance is torn down.
        /// </summary>
        private Timer _reconnectionTimer;
        /// <summary>
        /// Armed from the connectionTimer tag in minutes; if no connection happens in that time,
        /// the instance is torn down.
        /// </summary>
        private Timer _connectionTimer;
        /// <summary>
        /// Central table, read from the CENTRAL_DYNAMO_DB_NAME tag and always addressed in the
        /// USEast1 region.
        /// </summary>
        private string _awsCentralTableName;
        /// <summary>
        /// Activity table that receives the billing endTime, read from the ACTIVITY_DYNAMO_DB_NAME
        /// tag.
        /// </summary>
        private string _awsActivityTable;
        /// <summary>
        /// Minutes parsed from the connectionTimer tag; stays 0 when the value is not numeric.
        /// </summary>
        private int _awsConnectionTimer;
        /// <summary>
        /// Loaded by Listen before anything else starts; supplies the queue owner account id and
        /// the S3 bucket suffix.
        /// </summary>
        private CloudConfiguration _cloudConfiguration;

        /// <summary>
        /// Reads the instance tags into the AWS fields, arms the connection timer, resolves and
        /// drains the queue, then publishes AVAILABLE status. Listen runs it on a pool task at the
        /// same time as the listener is built. Any exception is only logged, so a missing tag
        /// leaves its field unchanged for later calls.
        /// </summary>
        private async Task UserDataAsync()
        {
            try
            {
                // EC2InstanceMetadata asks the instance metadata service, so this only yields an
                // id when the code runs on an EC2 instance.
                _awsInstanceId = EC2InstanceMetadata.InstanceId;
                AmazonEC2Client clientEc2 = new AmazonEC2Client();
                // The resource-id filter limits the result to tags attached to this one instance.
                var tagRequest = new DescribeTagsRequest
                {
                    Filters = new List<Filter>
                    {
                        new Filter
                        {
                            Name = "resource-id",
                            Values = new List<string> { _awsInstanceId }
                        }
                    }
                };
                var responses = await clientEc2.DescribeTagsAsync(tagRequest);

                foreach (var tag in responses.Tags)
                {
                    // Keys are compared exactly, including case; a tag that is absent leaves the
                    // matching field with its earlier value.
                    if (tag.Key == "MESSAGE_QUEUE") _awsSqsName = tag.Value;
                    if (tag.Key == "DYNAMO_DB_NAME") _awsTableName = tag.Value;
                    if (tag.Key == "clientid") _awsUserId = tag.Value;
                    if (tag.Key == "CENTRAL_DYNAMO_DB_NAME") _awsCentralTableName = tag.Value;
                    if (tag.Key == "ACTIVITY_DYNAMO_DB_NAME") _awsActivityTable = tag.Value;
                    if (tag.Key == "connectionTimer")
                    {
                        try
                        {
                            // Any earlier connection timer is unsubscribed and disposed first, so
                            // running this again cannot leave two timers firing OnConnectionEvent.
                            if (_connectionTimer != null)
                            {
                                Debug.Log("Connection Timer Stoped");
                                _connectionTimer.Elapsed -= OnConnectionEvent;
                                _connectionTimer.Stop();
                                _connectionTimer.Dispose();
                                _connectionTimer = null;
                            }

                            // The connection timer is armed only when no reconnection timer
                            // exists; after a Disconnected transition, the reconnection timer
                            // decides teardown instead.
                            if (_reconnectionTimer == null)
                            {
                                Debug.Log("Connection Timer Started");
                                // The parse result is ignored: a non-numeric or zero value leaves
                                // 0, the Timer constructor then throws ArgumentException for a
                                // non-positive interval, and the inner catch logs it, so no timer
                                // is armed.
                                int.TryParse(tag.Value, out _awsConnectionTimer);
                                // Minutes to milliseconds in int arithmetic, e.g. a tag of "30"
                                // gives 30*60*1000 = 1,800,000 ms; values above 35791 exceed
                                // int.MaxValue.
                                _connectionTimer = new Timer(_awsConnectionTimer * 60 * 1000);
                                _connectionTimer.Elapsed += OnConnectionEvent;
                                // AutoReset is true, but OnConnectionEvent disposes the timer on
                                // its first tick, so in practice it fires once.
                                _connectionTimer.AutoReset = true;
                                _connectionTimer.Enabled = true;
                                _connectionTimer.Start();
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.Log("[ARES Pro Cloud Signaling] Connection Timer " + e);
                        }
                    }
                }

                // Get the URL for the given queue
                await SqsRequestAsync();
                Debug.Log("[ARES Pro Cloud Signaling] Connecting ");
                // Reached after the queue step even if that step failed, because SqsRequestAsync
                // catches its own exceptions.
                SetConnectionState(true);
                
                // Publishes AVAILABLE and sqsActive=1 only after the queue URL step, so the status
                // appears after the queue has been looked up and drained.
                await UpdateSqsStatusAsync();
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] something is wrong with userdata {e}");
            }
        }

        /// <summary>
        /// Resets session state, looks up the queue URL from the tag name and the configured owner
        /// account, then removes leftover messages. It needs _cloudConfiguration, which Listen
        /// loads before starting UserDataAsync, and _awsSqsName from the tags.
        /// </summary>
        private async Task SqsRequestAsync()
        {

            try
            {
                //Clear Existing message
                _awsMessageList.Clear();
                _receivedSdp = false;

                //Get Queue Url
                _awsSqsClient = new AmazonSQSClient();
                GetQueueUrlRequest queueRequest = new GetQueueUrlRequest
                {
                    QueueName = _awsSqsName,
                    QueueOwnerAWSAccountId = _cloudConfiguration.QueueOwnerAWSAccountId
                };
                Task<GetQueueUrlResponse> responseGetQueueUrl = _awsSqsClient.GetQueueUrlAsync(queueRequest);
                // Result waits for the response; a failed lookup surfaces as an
                // AggregateException, which the catch below logs, and _awsSqsUrl keeps its earlier
                // value.
                _awsSqsUrl = responseGetQueueUrl.Result.QueueUrl;
                
                // Drains messages left from an earlier session so they are not taken as part of
                // the new one.
                await DeleteMessageAsync(_awsSqsUrl);
                
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Queue URL Exception ==========> {e.Message}");
            }
        }
        /// <summary>
        /// Serves one HTTP request at a time for as long as it runs: a request with a body gets a
        /// 200 reply echoing that body, then the text is parsed as a signaling message. Any
        /// exception, such as one from GetContextAsync once Stop has closed the listener, ends the
        /// loop and reports the connection as down.
        /// </summary>
        private async Task AwsListenAsync()
        {
            bool listener = true;
            try
            {
                Debug.Log("[ARES Pro Cloud Signaling] In AWS Listner");

                while (listener)
                {
                    // When the listener is not listening it is started again and the loop checks
                    // once more, so a failed start is retried on every pass.
                    if (_awsHttpListener.IsListening)
                    {
                        Debug.Log("[ARES Pro Cloud Signaling] GetContextAsync");
                        HttpListenerContext context = await _awsHttpListener.GetContextAsync();
                        Debug.Log("[ARES Pro Cloud Signaling] Contex.Request ");
                        HttpListenerRequest request = context.Request;
                        string requestDataString = await GetRequestPostDataAsync(request);
                        // Requests without a body get no reply here; their null text is still
                        // passed to ProcessAwsMessage, which logs a parse error.
                        if (request.HasEntityBody)
                        {
                            Debug.Log(
                                $"[ARES Pro Cloud Signaling] Message Response to the request ==========> {requestDataString}");
                            HttpListenerResponse response = context.Response;
                            response.StatusCode = 200;
                            // The body text is echoed in both the status description and the
                            // response body, with ContentLength64 set to the UTF-8 byte count.
                            response.StatusDescription = "Messsage: " + requestDataString;
                            using (System.IO.Stream outputStream = response.OutputStream)
                            {
                                byte[] buffer = Encoding.UTF8.GetBytes(response.StatusDescription);
                                response.ContentLength64 = buffer.Length;
                                outputStream.Write(buffer, 0, buffer.Length);
                                outputStream.Close();
                                Debug.Log("[ARES Pro Cloud Signaling] Message Response Sent");
                            }
                        }

                        // Parsing runs after the reply is written, so the sender gets its
                        // acknowledgement before the SDP or ICE data is applied.
                        await ProcessAwsMessage(requestDataString);
                    }
                    else
                    {
                        _awsHttpListener?.Start();
                        Debug.Log("[ARES Pro Cloud Signaling] Aws Listener not listening ");
                    }
                }
            }
            catch (Exception e)
            {
                listener = false;
                SetConnectionState(false);

                Debug.Log("[ARES Pro Cloud Signaling] Error in AwsListen method: " + e.Message);

            }
        }

        /// <summary>
        /// Splits a message on "###" and uses fields from index 1 on; field 0 is not read. For
        /// example "x###ICE###0###0###cand" calls SetRemoteIceCandidate("0", 0, "cand"), and
        /// "x###SDP###v=0..." calls SetRemoteSdp with the SDP text. Too few fields or a non-integer
        /// line index throw and are logged. The work is synchronous and an already-completed task
        /// is returned.
        /// </summary>
        private Task ProcessAwsMessage(string message)
        {
            // Null becomes an empty string; splitting that gives a single element, so strings[1]
            // throws and the catch logs it.
            var strings = (message ?? string.Empty).Split(new[] { "###" }, StringSplitOptions.None);

            try
            {
                if (strings[1] == "ICE")
                {
                    Debug.Log($"[ARES Pro Cloud Signaling] Got Ice Candidate {message}");
                    SetRemoteIceCandidate(strings[2], int.Parse(strings[3]), strings[4]);
                }
                else if (strings[1] == "SDP")
                {
                    Debug.Log($"[ARES Pro Cloud Signaling] Got Sdp {message}");
                    SetRemoteSdp(strings[2]);
                }
                else
                {
                    Debug.Log("[ARES Pro Cloud Signaling] Garbage Data ");
                }
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Process Aws Message Error {e.Message}");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns null when there is no body; otherwise reads the whole stream with the request's
        /// declared encoding and disposes the reader and stream.
        /// </summary>
        private static async Task<string> GetRequestPostDataAsync(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                Debug.Log("[ARES Pro Cloud Signaling] With out any Body");
                return null;
            }
            using (System.IO.Stream body = request.InputStream)
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(body, request.ContentEncoding))
                {
                    return await reader.ReadToEndAsync();
                }
            }
        }
        /// <summary>
        /// Blocks its thread for 5 seconds, then starts the listener and runs the receive loop on
        /// another pool task. A start failure is only logged; the loop's IsListening check then
        /// tries Start again.
        /// </summary>
        private async void AwsListenWithDelayAsync()
        {
            System.Threading.Thread.Sleep(5000);
            try
            {
                _awsHttpListener.Start();
                Debug.Log("[ARES Pro Cloud Signaling] Listener Started ");
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Listner Start Error. {e.Message}");
            }

            // Awaits the receive loop, so the log line after it appears only once the loop has
            // ended.
            await Task.Run(AwsListenAsync);
            Debug.Log("[ARES Pro Cloud Signaling] AwsListenWithDelayAsync() ");
        }
        /// <summary>
        /// Loads the cloud configuration first, because the queue lookup reads
        /// QueueOwnerAWSAccountId and every S3 bucket name uses S3BucketPrefix. After that, the tag
        /// and queue work and the listener setup start without waiting for each other. Start calls
        /// it without awaiting it.
        /// </summary>
        private async void Listen()
        {
            CloudHandler cloudConfigurationHandler = new CloudHandler();
            await cloudConfigurationHandler.LoadCloudConfigurationAsync();
            _cloudConfiguration = cloudConfigurationHandler.CloudConfiguration;

            try
            {
                Debug.Log("[ARES Pro Cloud Signaling] Listener starting ");
                #region Aws progression

                // Runs without being awaited, so tags, queue and status may still be loading while
                // the listener is being built.
                _ = Task.Run(() => UserDataAsync());

                try
                {
                    // An earlier listener is closed only while it is still listening; a stopped
                    // one is simply replaced.
                    if (_awsHttpListener != null && _awsHttpListener.IsListening)
                    {
                        _awsHttpListener?.Close();
                        _awsHttpListener = null;
                    }

                    Debug.Log("[ARES Pro Cloud Signaling] Disposed in Listen");
                }
                catch (Exception e)
                {
                    Debug.Log($"[ARES Pro Cloud Signaling] Another Abort check {e.Message}");
                }

                _awsHttpListener = new HttpListener();
                try
                {
                    // The wildcard host with fixed port 9999 accepts requests for any host name;
                    // the Start arguments and SignalingPort do not affect the port.
                    _awsHttpListener.Prefixes.Add("http://*:9999/");
                    Debug.Log("[ARES Pro Cloud Signaling] Listener prefix added ");
                }
                catch (Exception e)
                {
                    Debug.Log($"[ARES Pro Cloud Signaling] Prefix error. {e.Message}");
                }

                // Runs without being awaited; the 5-second wait and the receive loop run off the
                // calling thread.
                _ = Task.Run(AwsListenWithDelayAsync);
                
                #endregion
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Post Listen {e.Message}");
            }
            
        }
        /// <summary>
        /// Posts one message to the queue. Every message uses the same MessageGroupId, so the SQS
        /// FIFO rules deliver them in send order. The deduplication id is the counter followed by
        /// the current minute and second, e.g. counter 7 at 12:34 gives "712:34". A failed send is
        /// logged and not retried.
        /// </summary>
        private async Task SendAsync(string message)
        {
            try
            {
                Debug.Log("[ARES Pro Cloud Signaling] Sending Signaling Message");

                var sendRequest = new SendMessageRequest(_awsSqsUrl, message)
                {
                    MessageDeduplicationId = _awsMessageCounter + DateTime.Now.ToString("mm:ss"),
                    MessageGroupId = "PostMessageRequest"
                };
                Debug.Log(message);
                // The counter is incremented after the request is built, so the id above uses the
                // value from before this send.
                _awsMessageCounter++;
                await _awsSqsClient.SendMessageAsync(sendRequest);
                Debug.Log("[ARES Pro Cloud Signaling] Message Sent");
            }
            catch (Exception e)
            {
                Debug.Log("[ARES Pro Cloud Signaling] Error with SendAsync" + e);
            }
        }
        /// <summary>
        /// Finds the current activity id in the instance table (keyed by userId, consistent read),
        /// then stores the disconnect time as endTime on that activity. When the lookup fails, the
        /// update uses whatever _awsActivityId already held. Each stage logs its own failure.
        /// </summary>
        private async Task DisconnectBillingEc2StatusAsync()
        {
            #region Get Activity ID

            try
            {
                AmazonDynamoDBClient clientDynamoDb = new AmazonDynamoDBClient();

                string table = _awsTableName;
                var request = new GetItemRequest
                {
                    TableName = table,
                    Key = new Dictionary<string, AttributeValue>()
                    {
                        {"userId", new AttributeValue {S = _awsUserId}}
                    },
                    ProjectionExpression = "currentActivityId",
                    ConsistentRead = true
                };

                var response = await clientDynamoDb.GetItemAsync(request);

                // A missing item or attribute throws here and is caught, leaving the earlier
                // activity id in place.
                _awsActivityId = response.Item["currentActivityId"].S;
            }
            catch (Exception e)
            {
                Debug.Log("[ARES Pro Cloud Signaling] Couldn't retrieve activity id" + e);
            }

            #endregion

            // Local time, taken after the lookup, written as yyyy-MM-dd HH:mm:ss text.
            var endTime = DateTime.Now;
            #region Save Billing Data
            
            Debug.Log("[ARES Pro Cloud Signaling] Create object for db entry for Billing");

            // The activity table is addressed in USEast1, while the instance table client above
            // uses the default region.
            AmazonDynamoDBClient client = new AmazonDynamoDBClient(RegionEndpoint.USEast1);

            try
            {
                var tableUpdateRequest = new UpdateItemRequest
                {
                    TableName = _awsActivityTable,
                    Key = new Dictionary<string, AttributeValue>
                    {
                        {"activityId", new AttributeValue {S = _awsActivityId}}
                    },
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                    {
                        {":_endTime", new AttributeValue {S = endTime.ToString("yyyy-MM-dd HH:mm:ss")}}
                    },
                    UpdateExpression = $"SET endTime = :_endTime",
                    ReturnValues = "NONE"
                };
                
                await client.UpdateItemAsync(tableUpdateRequest);
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Update dynamoDb Billing Request Failed {e.Message}");
            }

            #endregion
        }
        /// <summary>
        /// Removes the QR-code image from the bucket named clientid plus S3BucketPrefix, the same
        /// naming the upload methods use; failures are only logged.
        /// </summary>
        private async Task DeleteS3ObjectAsync()
        {
            Debug.Log("[ARES Pro Cloud Signaling] S3 Delete Object");
            try
            {
                AmazonS3Client s3Client = new AmazonS3Client(RegionEndpoint.USEast1);
                var deleteRequest = new DeleteObjectRequest
                {
                    BucketName = _awsUserId + _cloudConfiguration.S3BucketPrefix,
                    Key = "MeetingInvitation-QRCode.png"
                };
                await s3Client.DeleteObjectAsync(deleteRequest);
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] S3 object Delete failed {e.Message}");
            }
        }
        /// <summary>
        /// Writes instanceStatus AVAILABLE and sqsActive 1 for this userId, first in the central
        /// table (USEast1), then in the instance table (default region). Each write has its own
        /// catch, so a failure in the first does not skip the second. DynamoDB UpdateItem creates
        /// the item if it does not exist.
        /// </summary>
        private async Task UpdateSqsStatusAsync()
        {
            #region Central Infrastructure Updates

            Debug.Log("[ARES Pro Cloud Signaling] Create object for db entry for Central Infrastructure");

            AmazonDynamoDBClient clientDynamoCentralDb = new AmazonDynamoDBClient(RegionEndpoint.USEast1);

            try
            {
                UpdateItemRequest request = new UpdateItemRequest
                {
                    TableName = _awsCentralTableName,
                    Key = new Dictionary<string, AttributeValue>() { { "userId", new AttributeValue { S = _awsUserId } } },
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                    {
                        {":_status", new AttributeValue {S = "AVAILABLE"}},
                        {":_sqsActive", new AttributeValue { N = "1" }}
                    },
                    UpdateExpression = "SET instanceStatus = :_status, sqsActive = :_sqsActive ",
                    ReturnValues = "NONE"
                };
                await clientDynamoCentralDb.UpdateItemAsync(request);
            }
            catch (Exception e)
            {
                Debug.Log($"Update dynamoDb Central table Request Failed {e.Message}");
            }

            #endregion
            #region HLR Instance

            AmazonDynamoDBClient clientDynamoDb = new AmazonDynamoDBClient();
            Debug.Log("Create object for db entry for local");
            try
            {
                UpdateItemRequest request = new UpdateItemRequest
                {
                    TableName = _awsTableName,
                    Key = new Dictionary<string, AttributeValue>() { { "userId", new AttributeValue { S = _awsUserId } } },

                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            {":_status", new AttributeValue {S = "AVAILABLE"}},
                            {":_sqsActive", new AttributeValue { N = "1" }}
                        },
                    UpdateExpression = "SET instanceStatus = :_status, sqsActive = :_sqsActive ",
                    ReturnValues = "NONE"
                };

                await clientDynamoDb.UpdateItemAsync(request);

            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Update dynamoDb table Request Failed {e.Message}");
            }

            #endregion
        }
        /// <summary>
        /// Tears down this instance's cloud resources in a set order: QR image, both DynamoDB
        /// items, the SQS queue, one more settings upload, then termination of the EC2 instance
        /// itself. Termination comes last because it ends the machine running this code; each
        /// earlier stage logs its failure and the sequence continues.
        /// </summary>
        private async Task DeleteInstanceAsync()
        {
            Debug.Log("[ARES Pro Cloud Signaling] Delete Object for dynamodb entry");
            await Task.Run(DeleteS3ObjectAsync);

            AmazonDynamoDBClient clientDynamoDb = new AmazonDynamoDBClient();
            var request = new DeleteItemRequest
            {
                TableName = _awsTableName,
                Key = new Dictionary<string, AttributeValue>
                {
                    { "userId", new AttributeValue { S = _awsUserId } }
                }
            };

            AmazonDynamoDBClient clientCentralDb = new AmazonDynamoDBClient(RegionEndpoint.USEast1);
            var requestCentralDb = new DeleteItemRequest
            {
                TableName = _awsCentralTableName,
                Key = new Dictionary<string, AttributeValue>
                {
                    { "userId", new AttributeValue { S = _awsUserId } }
                }
            };

            Debug.Log("[ARES Pro Cloud Signaling] Deletion Request started");
            try
            {
                // Both deletes share one try, so if the instance-table delete throws, the
                // central-table delete is skipped.
                await clientDynamoDb.DeleteItemAsync(request);
                await clientCentralDb.DeleteItemAsync(requestCentralDb);
                Debug.Log("[ARES Pro Cloud Signaling] Item Deleted from dynamodb");
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Failed to Delete Dynamodb Entry ==========> {e.Message}");
            }

            #region Delete SQS

            // One client looks up the queue URL and a separate one deletes the queue.
            AmazonSQSClient sqsDeletionClient = new AmazonSQSClient();
            Debug.Log("[ARES Pro Cloud Signaling] Start Deleting SQS entry");
            _awsSqsClient = new AmazonSQSClient();
            try
            {
                var queueRequest = new GetQueueUrlRequest
                {
                    QueueName = _awsSqsName,
                    QueueOwnerAWSAccountId = _cloudConfiguration.QueueOwnerAWSAccountId

                };
                // Result waits for the URL lookup; a failure skips the queue delete and is logged.
                var queueResponse = _awsSqsClient.GetQueueUrlAsync(queueRequest);
                _awsSqsUrl = queueResponse.Result.QueueUrl;

                var deleteQueueRequest = new DeleteQueueRequest
                {
                    QueueUrl = _awsSqsUrl
                };

                await sqsDeletionClient.DeleteQueueAsync(deleteQueueRequest);
                Debug.Log("[ARES Pro Cloud Signaling] Successfully deleted SQS Queue");
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Sqs queue Deletion failed ==========> {e.Message}");
            }

            #endregion

            // Settings are uploaded again just before termination, after the earlier upload in
            // ClearInstanceData.
            await SaveSettingsToBucketAsync();

            #region EC2 Deletion

            Debug.Log($"[ARES Pro Cloud Signaling] Ec2 Object");
            // The instance id is read again from metadata so termination targets the machine
            // running this code, whatever the field held before.
            _awsInstanceId = EC2InstanceMetadata.InstanceId.ToString();
            try
            {
                var shutdownRequest = new TerminateInstancesRequest
                {
                    InstanceIds = new List<string>
                    {
                        _awsInstanceId
                    }
                };
                _awsClientInstance = new AmazonEC2Client();
                await _awsClientInstance.TerminateInstancesAsync(shutdownRequest);
                Debug.Log("[ARES Pro Cloud Signaling] Ec2 instance deleted");
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Instance Failed to delete (Maybe Zombie instance) {e.Message}");
            }

            #endregion
        }

        // Clear Instance data
        private async void ClearInstanceData()
        {
            #region Start Save Logs

            // Logs and settings are uploaded and awaited first, because the teardown started below
            // ends by terminating the instance.
            await SaveLogsAsync();
            await SaveSettingsToBucketAsync();

            #endregion

            // Clear Database
            _ = Task.Run(DisconnectBillingEc2StatusAsync);
            // Billing update and teardown are started without waiting for each other, so they run
            // at the same time on pool threads.
            _ = Task.Run(DeleteInstanceAsync);
        }

        /// <summary>
        /// Timer callback that runs if no reconnection came within 50 minutes of a disconnect; it
        /// disposes the timer so teardown is started only once.
        /// </summary>
        void OnDisconnectEvent(System.Object source, System.Timers.ElapsedEventArgs e)
        {
            Debug.Log("[ARES Pro Cloud Signaling] OnDisconnectEvent");
            try {
                if(_reconnectionTimer != null)
                {
                    _reconnectionTimer.Stop();
                    _reconnectionTimer.Dispose();
                    _reconnectionTimer = null;
                }
            } catch(Exception ex) {
                Debug.LogException(ex);
            }
            _ = Task.Run(ClearInstanceData);
        }

        /// <summary>
        /// Timer callback that runs if no connection came within the tag's number of minutes; it
        /// disposes the timer, then starts the same teardown as a disconnect timeout.
        /// </summary>
        void OnConnectionEvent(System.Object source, System.Timers.ElapsedEventArgs e)
        {
            Debug.Log("[ARES Pro Cloud Signaling] OnConnectionEvent");
            try
            {
                if (_connectionTimer != null)
                {
                    _connectionTimer.Stop();
                    _connectionTimer.Dispose();
                    _connectionTimer = null;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            _ = Task.Run(ClearInstanceData);
        }

        /// <summary>
        /// Writes hlrConnectedStatus as a DynamoDB number attribute for this userId: "1" after
        /// Connected, "0" on Disconnected and Connecting. The value must be a numeric string
        /// because the N type is used.
        /// </summary>
        private async Task ConnectionStateDynamodbUpdateAsync(string status)
        {
            AmazonDynamoDBClient clientDynamoDb = new AmazonDynamoDBClient();
            try
            {
                UpdateItemRequest request = new UpdateItemRequest
                {
                    TableName = _awsTableName,
                    Key = new Dictionary<string, AttributeValue>() { { "userId", new AttributeValue { S = _awsUserId } } },
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                    {
                        {":_connectionStatus", new AttributeValue {N = status}}
                    },
                    UpdateExpression = $"SET hlrConnectedStatus = :_connectionStatus",
                    ReturnValues = "NONE"
                };
                await clientDynamoDb.UpdateItemAsync(request);
            }
            catch (Exception e)
            {
                Debug.Log($"Update dynamoDb table Request Failed for HLR connection State: {e.Message}");
            }
        }

        /// <summary>
        /// Takes one batch of at most 10 messages, long-polling up to 5 seconds, and deletes each
        /// one by its receipt handle; messages beyond that batch stay in the queue. It reads the
        /// _awsSqsUrl field, which SqsRequestAsync sets to the same value just before passing it
        /// in.
        /// </summary>
        private async Task DeleteMessageAsync(string queueUrl)
        {
            _awsSqsClient = new AmazonSQSClient();
            try
            {
                var receiveMessageRequest = new ReceiveMessageRequest
                {
                    AttributeNames = new List<string> { "All" },
                    MaxNumberOfMessages = 10,
                    QueueUrl = _awsSqsUrl,
                    VisibilityTimeout = (int)TimeSpan.FromMinutes(10).TotalSeconds,
                    WaitTimeSeconds = (int)TimeSpan.FromSeconds(5).TotalSeconds
                };

                var result = await _awsSqsClient.ReceiveMessageAsync(receiveMessageRequest);
                if (result.Messages.Count > 0)
                {
                    foreach (Message message in result.Messages)
                    {
                        Debug.Log($"Message ID '{message.MessageId}' ");

                        var deleteMessageRequest = new DeleteMessageRequest
                        {
                            QueueUrl = _awsSqsUrl,
                            ReceiptHandle = message.ReceiptHandle
                        };
                        await _awsSqsClient.DeleteMessageAsync(deleteMessageRequest);
                    }
                    Debug.Log("messages deleted.");
                }
                else
                {
                    Debug.Log("No messages to delete.");
                }
            }
            catch (Exception e)
            {
                Debug.Log($"Something went wrong with Queue Deletion: {e.Message}");
            }
        }

        /// <summary>
        /// Maps each connection state to timers and DynamoDB status. Disconnected arms a fresh
        /// reconnection timer, writes status 0 and deletes the QR image. Connected cancels both
        /// timers, clears session state and writes 1. Connecting reads the tags again and writes 0.
        /// Any exception is logged.
        /// </summary>
        private async void OnConnectionStateChanged(IsarConnectionState newState)
        {
            try
            {
                if (newState == IsarConnectionState.Disconnected)
                {
                    try
                    {
                        Debug.Log("Reconnection Timer Started");
                        // An earlier reconnection timer is disposed first, so repeated disconnects
                        // restart the countdown instead of stacking timers.
                        if (_reconnectionTimer != null)
                        {
                            _reconnectionTimer.Stop();
                            _reconnectionTimer.Dispose();
                            _reconnectionTimer = null;
                        }

                        // 3,000,000 ms is 50 minutes before OnDisconnectEvent starts teardown.
                        _reconnectionTimer = new Timer(3000000);
                        _reconnectionTimer.Elapsed += OnDisconnectEvent;
                        _reconnectionTimer.AutoReset = true;
                        _reconnectionTimer.Enabled = true;
                        _reconnectionTimer.Start();
                    }
                    catch (Exception e)
                    {
                        Debug.Log($"[ARES Pro Cloud Signaling] In disconnection exception {e}");
                    }
                    await ConnectionStateDynamodbUpdateAsync("0");
                    await Task.Run(DeleteS3ObjectAsync);
                }
                else if (newState == IsarConnectionState.Connected)
                {
                    // Stop waiting for connection before destroying the cloud instance
                    if (_connectionTimer != null)
                    {
                        Debug.Log("Connection Timer Stoped");
                        try
                        {
                            // Disabling and unsubscribing stops the pending connection timeout
                            // before it fires.
                            _connectionTimer.Enabled = false;
                            _connectionTimer.Elapsed -= OnConnectionEvent;
                            _connectionTimer = null;
                        }
                        catch (Exception e)
                        {
                            Debug.Log($"[ARES Pro Cloud Signaling] In connectionTimer exception {e}");
                        }
                    }

                    // Stop waiting for reconnection before destroying the cloud instance
                    if (_reconnectionTimer != null && _reconnectionTimer.Enabled)
                    {
                        try
                        {
                            // Only an enabled reconnection timer is cancelled; disabling and
                            // unsubscribing stop the pending teardown.
                            _reconnectionTimer.Enabled = false;
                            _reconnectionTimer.Elapsed -= OnDisconnectEvent;
                            _reconnectionTimer = null;
                        }
                        catch (Exception e)
                        {
                            Debug.Log($"[ARES Pro Cloud Signaling] ReconnectionTImer Exception {e}");
                        }
                    }

                    _receivedSdp = false;
                    _awsMessageList.Clear();
                    // Status 1 is written only after both timers are cleared.
                    await ConnectionStateDynamodbUpdateAsync("1");
                }
                else if (newState == IsarConnectionState.Connecting)
                {
                    //Loads activity ID
                    _awsInstanceId = EC2InstanceMetadata.InstanceId;
                    AmazonEC2Client clientEc2 = new AmazonEC2Client();
                    var tagRequest = new DescribeTagsRequest
                    {
                        Filters = new List<Filter>
                        {
                            new Filter
                            {
                                Name = "resource-id",
                                Values = new List<string> { _awsInstanceId }
                            }
                        }
                    };

                    // Reads the tags again so the status write has a table name and userId even
                    // when this state arrives before UserDataAsync has read them.
                    var responses = await clientEc2.DescribeTagsAsync(tagRequest);

                    foreach (var tag in responses.Tags)
                    {
                        if (tag.Key == "DYNAMO_DB_NAME")
                        {
                            _awsTableName = tag.Value;
                        }

                        if (tag.Key == "clientid")
                        {
                            _awsUserId = tag.Value;
                        }
                    }

                    await ConnectionStateDynamodbUpdateAsync("0");
                }
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Connection state not working properly ==========> {e.Message}");
            }
        }

        /// <summary>
        /// The suggested address and port are not passed on; Listen runs without being awaited, so
        /// Start returns before configuration is loaded.
        /// </summary>
        protected override void Start(string suggestedIPv4, uint suggestedPort)
        {
            Listen();
        }

        /// <summary>
        /// Closes the listener; the receive loop blocked in GetContextAsync then ends through its
        /// catch, which reports the connection as down.
        /// </summary>
        protected override void Stop()
        {
            try
            {
                _awsHttpListener?.Close();
                Debug.Log("[ARES Pro Cloud Signaling] Listener disposed properly");
            }
            catch (Exception e)
            {
                Debug.Log($"[ARES Pro Cloud Signaling] Dispose Exception ==========> {e.Message}");
            }

            _awsHttpListener = null;
        }

        protected override void ConnectionChanged(IsarConnectionState state)
        {
            // Called without being awaited; the handler catches and logs its own errors.
            OnConnectionStateChanged(state);
        }

        protected override void SendSdp(string sdp)
        {
            // Sent without waiting, so SendSdp returns before the queue accepts the message.
            SendOfferAsync(sdp);
        }

        protected override void SendIceCandidate(string id, int lineIndex, string candidate)
        {
            SendIceCandidateAsync(id, lineIndex, candidate);
        }
        
        /// <summary>
        /// Marks SDP with the prefix "S" on the writer's output and sends it through the queue as
        /// an Offer.
        /// </summary>
        private async Task SendOfferAsync(string sdp)
        {
            string content = _aresCloudXmlWriter.WriteSdpAsString("Offer", sdp);
            string msg = "S" + content;
            Debug.Log("[ARES Pro Cloud Signaling] sending sdp ");
            await SendAsync(msg);
        }

        /// <summary>
        /// Marks ICE candidates with the prefix "I" on the writer's output; these outgoing formats
        /// differ from the "###"-separated messages ProcessAwsMessage reads.
        /// </summary>
        private async Task SendIceCandidateAsync(string mId, int mLineIndex, string candidate)
        {
            string content = _aresCloudXmlWriter.WriteIceCandidateAsString(mId, mLineIndex, candidate);
            string msg = "I" + content;
            Debug.Log("[ARES Pro Cloud Signaling] sending Ice ");
            await SendAsync(msg);
        }

        public void UpdateSignalingPort(int signalingPort)
        {
        }

        /// <summary>
        /// Uploads the user directory and all its subfolders to the bucket named clientid plus
        /// S3BucketPrefix, under key prefix UserData, several files at once. It needs _awsUserId
        /// and _cloudConfiguration; any failure, including the service lookup, is only logged.
        /// </summary>
        public async Task SaveSettingsToBucketAsync()
        {
            try
            {
                _userManagementService =
                    CalnoDex.GetService<ICalriNiaUserManagementService>(null, true);
                string userManagementUserDirectory = _userManagementService.UserDirectoryPath;
                string bucketName = _awsUserId + _cloudConfiguration.S3BucketPrefix;
                TransferUtility utility = new TransferUtility(new AmazonS3Client(RegionEndpoint.USEast1));
                TransferUtilityUploadDirectoryRequest request = new TransferUtilityUploadDirectoryRequest()
                {
                    BucketName = bucketName,
                    Directory = userManagementUserDirectory,
                    KeyPrefix = "UserData",
                    UploadFilesConcurrently = true,
                    SearchOption = System.IO.SearchOption.AllDirectories
                };

                await utility.UploadDirectoryAsync(request);
                Debug.Log(
                    $"[ARES Pro Cloud Signaling] [SaveSettingsToBucketAsync] Saving all folder under {userManagementUserDirectory}");
                Debug.Log($"[ARES Pro Cloud Signaling] [SaveSettingsToBucketAsync] Saving Done!!");
            }
            catch (Exception e)
            {
                Debug.Log(
                    $"[ARES Pro Cloud Signaling] Saving user preference to S3 Bucket failed ==========> {e.Message}");
            }
        }

        /// <summary>
        /// Uploads crash files first, then Player.log and Player-prev.log. Both logs go under a
        /// single Log_&lt;date&gt;_&lt;time&gt; folder taken from one clock reading. Separators are
        /// replaced by underscores, giving dd_MM_yyyy and hh_mm_ss, e.g. 14:05:09 becomes 14_05_09.
        /// </summary>
        public async Task SaveLogsAsync()
        {
            // SaveCrash
            await SaveCrashAsync();
            
            var todayDate = DateTime.Now;
            string date = todayDate.Date.ToString("dd/MM/yyyy");
            date = date.Replace("/", "_");
            // On a TimeSpan, hh is the hours part of the time of day, so the range is 00 to 23.
            string time = $"{todayDate.TimeOfDay:hh\\:mm\\:ss}";
            time  = time.Replace(":", "_");
            
            await UploadPlayerLogsAsync("Player", date, time);
            await UploadPlayerLogsAsync("Player-prev", date, time);


        }

        /// <summary>
        /// Uploads one log file to clientid/Log_&lt;date&gt;_&lt;time&gt;/&lt;fileName&gt; in the
        /// user's bucket. A file that does not exist is skipped with a log line. The file is copied
        /// first and the copy is read into memory, so the upload comes from that buffer and not
        /// from the live log file.
        /// </summary>
        private async Task UploadPlayerLogsAsync(string fileName, string date, string time)
        {

            string playerSrcPath = Path.Combine(Application.persistentDataPath, fileName + ".log");
            string playerSrcCopyPath = Path.Combine(Application.persistentDataPath, fileName + "_copy.log");
            if (!File.Exists(playerSrcPath))
            {
                Debug.Log($"[ARES Pro Cloud Signaling] [SaveCrashAsync] Log file dose not exist file {playerSrcPath} ");
                return;
            }

            // File.Copy without overwrite throws when the target exists, so a copy left from an
            // earlier call is deleted first.
            if (File.Exists(playerSrcCopyPath))
            {
                File.Delete(playerSrcCopyPath);
            }

            File.Copy(playerSrcPath, playerSrcCopyPath);

            byte[] fileContents = await File.ReadAllBytesAsync(playerSrcCopyPath);
            MemoryStream memoryStream = new MemoryStream(fileContents);

            string objectKey = "Log_" + date + "_" + time;

            try
            {
                string bucketName = _awsUserId + _cloudConfiguration.S3BucketPrefix;
                AmazonS3Client s3Client = new AmazonS3Client(RegionEndpoint.USEast1);
                string key = _awsUserId + "/" + objectKey + "/" + fileName;
                using (var transferUtilityObj = new TransferUtility(s3Client))
                {
                    TransferUtilityUploadRequest request = new TransferUtilityUploadRequest()
                    {
                        BucketName = bucketName,
                        InputStream = memoryStream,
                        StorageClass =  S3StorageClass.Standard,
                        Key = key,
                        CannedACL =  S3CannedACL.Private
                    };

                    await transferUtilityObj.UploadAsync(request);
                }
                Debug.Log($"[ARES Pro Cloud Signaling] [SaveCrashAsync] Saving logs file {playerSrcPath} into {key}");
            }
            catch (Exception e)
            {
                Debug.Log("Logs creation failed" + e.Message);
            }
            finally
            {
                // Releases the in-memory buffer whether the upload worked or not.
                memoryStream?.DisposeAsync();
            }

        }

        /// <summary>
        /// Uploads everything under Unity's temporary cache path, including subfolders, to
        /// clientid/Crashes in the user's bucket; failures are only logged, so the log uploads
        /// after it still run.
        /// </summary>
        private async Task SaveCrashAsync()
        {
            try
            {
                string  userManagementUserDirectory = Application.temporaryCachePath;
                string bucketName = _awsUserId + _cloudConfiguration.S3BucketPrefix;
                TransferUtility utility = new TransferUtility(new AmazonS3Client(RegionEndpoint.USEast1));
                TransferUtilityUploadDirectoryRequest directoryTransferUtilityRequest = new TransferUtilityUploadDirectoryRequest()
                {
                    BucketName = bucketName,
                    Directory = userManagementUserDirectory,
                    KeyPrefix = _awsUserId + "/Crashes",
                    UploadFilesConcurrently = true,
                    SearchOption = System.IO.SearchOption.AllDirectories
                };
                await utility.UploadDirectoryAsync(directoryTransferUtilityRequest);
                Debug.Log(
                    $"[ARES Pro Cloud Signaling] [SaveCrashAsync] Saving all saved crashes files under {userManagementUserDirectory} into {directoryTransferUtilityRequest.KeyPrefix}");
            }
            catch (Exception e)
            {
                Debug.Log(
                    $"[ARES Pro Cloud Signaling] Saving user preference to S3 Bucket failed ==========> {e.Message}");
            }
        }
    }
}
