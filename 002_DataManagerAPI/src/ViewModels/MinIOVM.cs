using System;
using System.Collections.Generic;
using Minio.DataModel;
using Minio.Exceptions;

namespace DataManagerAPI.ViewModels
{
    /// <summary>
    /// The object (FileName) or objects (FileNameList) to delete from a bucket.
    /// </summary>
    public class DeleteFilePayloadVM
    {
        public string BucketName { get; set; }
        public string FileName { get; set; }
        public List<string> FileNameList { get; set; }
    }

    /// <summary>
    /// Collects the key of each listed object.
    /// </summary>
    public class MinIOItemObserver : IObserver<Item>
    {
        public List<string> ObjectNameList { get; set; } = new List<string>();

        public void OnNext(Item value)
        {
            ObjectNameList.Add(value.Key);
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }

    /// <summary>
    /// Collects the errors of a multi-object delete: one "key: message" line each, and all of them in ErrorMessage.
    /// </summary>
    public class MinIODeleteErrorObserver : IObserver<DeleteError>
    {
        public List<string> ErrorMessageList { get; set; } = new List<string>();
        public string ErrorMessage { get; set; } = "";

        public void OnNext(DeleteError value)
        {
            ErrorMessageList.Add(value.Key + ": " + value.Message);
            ErrorMessage = string.Join(Environment.NewLine, ErrorMessageList);
        }

        public void OnError(Exception error)
        {
            ErrorMessageList.Add(error.Message);
            ErrorMessage = string.Join(Environment.NewLine, ErrorMessageList);
        }

        public void OnCompleted()
        {
        }
    }
}
