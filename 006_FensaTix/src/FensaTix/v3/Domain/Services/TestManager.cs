using System;
using System.Text;
using FensaTix.Utility;
using IAMModule;
using IAMModule_Repository;
using Newtonsoft.Json;
using HelperUtility = DataManagerAPI.Helpers.Utility;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// Tries the shared libraries from a running server: the IAM module (007) and the logging module (008), which posts
    /// to the logging service (Config.json's LoggingModuleAPIUrl). requestLibrary picks the part of
    /// the library tried (0 or 1); any other value is refused.
    /// </summary>
    public class TestManager
    {
        /// <summary>
        /// The user whose permissions are asked for (the IAM module's first super admin).
        /// </summary>
        private const long TestUserId = 1;

        /// <summary>
        /// 0: IdentityService.GetUser with an access token of the test user (hex of its Unicode JSON); 1:
        /// AuthorizationService.GetUserPermissions of the test user. Gives back the permissions found.
        /// </summary>
        public object TestIAMModule(int requestLibrary)
        {
            switch (requestLibrary)
            {
                case 0:
                    string token = JsonConvert.SerializeObject(new AccessToken { UserID = TestUserId });
                    string encryptedAccessToken = BitConverter.ToString(Encoding.Unicode.GetBytes(token)).Replace("-", "");
                    return new IdentityService().GetUser(encryptedAccessToken);
                case 1:
                    return new UserDetails { PermissionList = new AuthorizationService().GetUserPermissions(TestUserId) };
                default:
                    throw new Exception("Unknown requestLibrary");
            }
        }

        /// <summary>
        /// 0: an exception log (sent to Logging/CreateKafkaLog under its topic); 1: a user activity log (sent to
        /// api/v2/Logging/Log). Gives back the log sent; the logging module does not report whether it arrived.
        /// </summary>
        public object TestLoggingModule(int requestLibrary)
        {
            var loggingModule = TORTELIOUtility.LoggingModule;
            switch (requestLibrary)
            {
                case 0:
                    var exceptionLog = new ExceptionLog
                    {
                        UploadedLocalDateTime = DateTime.Now,
                        ActionDetails = "TestLoggingModule",
                        Method = nameof(TestLoggingModule),
                        ExceptionType = "Test"
                    };
                    loggingModule.CreateLog(exceptionLog);
                    return exceptionLog;
                case 1:
                    var userActivityLog = new UserActivityLog
                    {
                        Id = Guid.NewGuid(),
                        UploadedLocalDateTime = DateTime.Now,
                        ActionDetails = "TestLoggingModule",
                        ServerGuid = Guid.TryParse(HelperUtility.GetServerGuid(), out Guid serverGuid) ? serverGuid : Guid.Empty
                    };
                    loggingModule.CreateLog(userActivityLog);
                    return userActivityLog;
                default:
                    throw new Exception("Unknown requestLibrary");
            }
        }
    }
}
