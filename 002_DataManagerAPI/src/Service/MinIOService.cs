/*
 * Wraps a MinIO object store behind async methods that upload a byte array, list buckets, list the
 * object names in a bucket, and delete one or many objects. Every method reads the endpoint,
 * access key and secret key from the "MinIOEndpoint", "MinIOAccessKey" and "MinIOSecretKey"
 * settings through Utility and builds its own client, so calls share no state and need no order.
 * Each method returns a ResponseVM: IsSuccessful gives the outcome, Data carries the URL, names or
 * error list, and ErrorMessage holds either a fixed text or the details of a caught exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Helpers;
using Minio;
using Minio.DataModel;
using Minio.DataModel.Args;
using Minio.DataModel.Encryption;
using Minio.DataModel.Result;
using Minio.Exceptions;

namespace DataManagerAPI.Service
{
    public class MinIOService
    {
        public MinIOService()
        {

        }

        /// <summary>
        /// Stores the bytes as one object named DestinationFileName in BucketName and puts a
        /// download URL built from the "MinIOUrl" setting in Data. The client is built and the
        /// server is queried before the length check, so an empty array still contacts the server
        /// and then fails with "Source file is empty". A null array throws at the length check, and
        /// the catch turns that into the error message.
        /// </summary>
        public async Task<ResponseVM> UploadFile(byte[] SourceFileBytes, string BucketName, string DestinationFileName)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                string endpoint = Utility.GetThisServerDataManagerHostAddress("MinIOEndpoint");
                var accessKey = Utility.GetThisServerDataManagerHostAddress("MinIOAccessKey");
                var secretKey = Utility.GetThisServerDataManagerHostAddress("MinIOSecretKey");
                var minioClient = new MinioClient()
                                     .WithEndpoint(endpoint)
                                     .WithCredentials(accessKey, secretKey)
                                     .Build();
                var list = await minioClient.ListBucketsAsync();

                if (SourceFileBytes.Length > 0)
                {
                    // The stream wraps the whole array, so the object size passed below equals the
                    // array length.
                    System.IO.MemoryStream filestream = new System.IO.MemoryStream(SourceFileBytes);

                    var aesEncryption = System.Security.Cryptography.Aes.Create();
                    aesEncryption.KeySize = 256;
                    aesEncryption.GenerateKey();

                    var ssec = new SSEC(aesEncryption.Key);

                    var putObjectArgs = new PutObjectArgs()
                                            .WithBucket(BucketName)
                                            .WithObject(DestinationFileName)
                                            .WithStreamData(filestream)
                                            .WithObjectSize(filestream.Length)
                                            .WithContentType("application/octet-stream");

                    await minioClient.PutObjectAsync(putObjectArgs);

                    // No separator is added after the base, so the "MinIOUrl" setting must end
                    // with "/". For example, a base of "B/", bucket "docs" and file "a.pdf" give
                    // "B/docs/a.pdf".
                    string MinIODownloadUrl = Utility.GetThisServerDataManagerHostAddress("MinIOUrl") + BucketName + "/" + DestinationFileName;

                    response.Data = MinIODownloadUrl;
                    response.IsSuccessful = true;
                }
                else
                {
                    response.IsSuccessful = false;
                    response.ErrorMessage = "Source file is empty";
                }
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }
            return response;
        }

        /// <summary>
        /// Returns all bucket names, sorted with the default string comparer. With no buckets, Data
        /// stays null but IsSuccessful is still true, so callers must accept a null Data on
        /// success.
        /// </summary>
        public async Task<ResponseVM> ListBuckets()
        {
            ResponseVM response = new ResponseVM();
            try
            {
                string endpoint = Utility.GetThisServerDataManagerHostAddress("MinIOEndpoint");
                var accessKey = Utility.GetThisServerDataManagerHostAddress("MinIOAccessKey");
                var secretKey = Utility.GetThisServerDataManagerHostAddress("MinIOSecretKey");
                var minioClient = new MinioClient()
                                     .WithEndpoint(endpoint)
                                     .WithCredentials(accessKey, secretKey)
                                     .Build();
                ListAllMyBucketsResult BucketList = await minioClient.ListBucketsAsync();

                List<string> BucketnameList = new List<string>();

                foreach (Bucket bucket in BucketList.Buckets)
                {
                    BucketnameList.Add(bucket.Name);
                }

                if (BucketnameList.Count() > 0)
                {
                    // OrderBy is deferred, so the sort runs only when the consumer of Data
                    // enumerates it.
                    response.Data = BucketnameList.OrderBy(o => o);
                }

                response.IsSuccessful = true;

            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }

            return response;
        }

        /// <summary>
        /// Returns the sorted names of the objects listed in BucketName, with Prefix and Recursive
        /// passed to the listing as given.
        /// </summary>
        public async Task<ResponseVM> ListFiles(
            string BucketName,
            string Prefix = null,
            bool Recursive = true)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                string endpoint = Utility.GetThisServerDataManagerHostAddress("MinIOEndpoint");
                var accessKey = Utility.GetThisServerDataManagerHostAddress("MinIOAccessKey");
                var secretKey = Utility.GetThisServerDataManagerHostAddress("MinIOSecretKey");
                var minioClient = new MinioClient()
                                     .WithEndpoint(endpoint)
                                     .WithCredentials(accessKey, secretKey)
                                     .Build();

                // The bucket is checked first, so a missing bucket gives "Bucket does not exist"
                // rather than an error from the listing call.
                var ThisBucketExistsArgs = new BucketExistsArgs().WithBucket(BucketName);

                bool BucketFound = await minioClient.BucketExistsAsync(ThisBucketExistsArgs);

                List<string> FoundFileNameList = new List<string>();

                List<Item> FoundFileItemList = new List<Item>();

                if (BucketFound == true)
                {

                    var ThisListObjectsArgs = new ListObjectsArgs()
                                            .WithBucket(BucketName)
                                            .WithPrefix(Prefix)
                                            .WithRecursive(Recursive);

                    // The async listing is turned into a blocking enumerable and then an
                    // observable, so items are fetched synchronously on this thread as they are
                    // enumerated.
                    IObservable<Item> ObjectListInThisBucket = minioClient.ListObjectsEnumAsync(ThisListObjectsArgs).ToBlockingEnumerable().ToObservable();

                    IEnumerable<Item> EnumObjectListInThisBucket = ObjectListInThisBucket.ToEnumerable();

                    MinIOItemObserver ThisMinIOObserverVM = new MinIOItemObserver();
                    var subscription = EnumObjectListInThisBucket.Subscribe(ThisMinIOObserverVM);
                    // Wait blocks until the sequence completes and throws on an empty one.
                    // DefaultIfEmpty supplies a default item, so an empty listing reaches the
                    // count check below instead of the catch.
                    ObjectListInThisBucket.DefaultIfEmpty().Wait();
                    FoundFileNameList = ThisMinIOObserverVM.ObjectNameList;

                    // An empty result fails with "This bucket is empty", whether the bucket has no
                    // objects or nothing matched Prefix.
                    if (FoundFileNameList.Count() > 0)
                    {
                        response.IsSuccessful = true;
                        response.Data = FoundFileNameList.OrderBy(o => o);
                    }
                    else
                    {
                        response.IsSuccessful = false;
                        response.ErrorMessage = "This bucket is empty";

                    }
                }
                else
                {
                    response.IsSuccessful = false;
                    response.ErrorMessage = "Bucket does not exist";
                }
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }
            return response;
        }

        /// <summary>
        /// Removes the single object Payload.FileName from Payload.BucketName. Success only means
        /// the call returned without throwing.
        /// </summary>
        public async Task<ResponseVM> DeleteFile(DeleteFilePayloadVM Payload)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                string endpoint = Utility.GetThisServerDataManagerHostAddress("MinIOEndpoint");
                var accessKey = Utility.GetThisServerDataManagerHostAddress("MinIOAccessKey");
                var secretKey = Utility.GetThisServerDataManagerHostAddress("MinIOSecretKey");
                var minioClient = new MinioClient()
                                     .WithEndpoint(endpoint)
                                     .WithCredentials(accessKey, secretKey)
                                     .Build();

                var ThisRemoveObjectArgs = new RemoveObjectArgs()
                                            .WithBucket(Payload.BucketName)
                                            .WithObject(Payload.FileName);

                await minioClient.RemoveObjectAsync(ThisRemoveObjectArgs);

                response.IsSuccessful = true;
            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }
            return response;
        }

        /// <summary>
        /// Removes every name in Payload.FileNameList from Payload.BucketName in one batch request
        /// and reports the per-object failures collected by MinIODeleteErrorObserver.
        /// </summary>
        public async Task<ResponseVM> DeleteFiles(DeleteFilePayloadVM Payload)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                string endpoint = Utility.GetThisServerDataManagerHostAddress("MinIOEndpoint");
                var accessKey = Utility.GetThisServerDataManagerHostAddress("MinIOAccessKey");
                var secretKey = Utility.GetThisServerDataManagerHostAddress("MinIOSecretKey");
                var minioClient = new MinioClient()
                                     .WithEndpoint(endpoint)
                                     .WithCredentials(accessKey, secretKey)
                                     .Build();

                // A null or empty list fails with "Did not specify file list to delete" before any
                // request is sent.
                if ((!Payload.FileNameList.IsNullOrEmpty()) && (Payload.FileNameList.Count() > 0))
                {
                    //this is the object we are deleting                        

                    IEnumerable<string> EnumerableFileNameList = Payload.FileNameList.AsEnumerable();

                    var ThisRemoveObjectsArgs = new RemoveObjectsArgs()
                                                    .WithBucket(Payload.BucketName)
                                                    .WithObjects(Payload.FileNameList);

                    // The batch call yields the delete errors the server reports for objects it
                    // did not remove, and these are fed to the observer below.
                    IObservable<DeleteError> MinIOResponse = (await minioClient.RemoveObjectsAsync(ThisRemoveObjectsArgs)).ToObservable();

                    IEnumerable<DeleteError> EnumerableMinIOResponse = MinIOResponse.ToEnumerable();

                    MinIODeleteErrorObserver ThisMinIODeleteErrorObserver = new MinIODeleteErrorObserver();

                    var subscription = EnumerableMinIOResponse.Subscribe(ThisMinIODeleteErrorObserver);

                    List<string> TestErrorMessageList = ThisMinIODeleteErrorObserver.ErrorMessageList;
                    string TestErrorMessage = ThisMinIODeleteErrorObserver.ErrorMessage;

                    // Either a non-empty error list or a single error message makes the whole
                    // batch a failure, even if some objects were removed.
                    if ((TestErrorMessageList != null && TestErrorMessageList.Count > 0) || !string.IsNullOrEmpty(TestErrorMessage))
                    {
                        response.IsSuccessful = false;
                        // The single message takes precedence; otherwise the list is joined, so
                        // ["a failed", "b failed"] becomes "a failed; b failed". Data keeps the
                        // raw list.
                        response.ErrorMessage = !string.IsNullOrEmpty(TestErrorMessage) ? TestErrorMessage : string.Join("; ", TestErrorMessageList);
                        response.Data = TestErrorMessageList;
                    }
                    else
                    {
                        response.IsSuccessful = true;
                    }
                }
                else
                {
                    response.IsSuccessful = false;
                    response.ErrorMessage = "Did not specify file list to delete";
                }

            }
            catch (Exception ex)
            {
                response.IsSuccessful = false;
                response.ErrorMessage = ex.GetExceptionDetails();
            }

            return response;
        }

    }
}
