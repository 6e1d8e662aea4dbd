/*
 * Dispatches raw-data parsing by data type, and for site in/out data at granularity 1 runs an
 * external Python parser through PythonUtillity. The paths of the input, output, response and
 * progress files are passed to the parser as quoted command-line arguments. Those paths are built
 * per company under Utility.Root() in DataParser\<companyId>\Output, Response and Progress, and
 * the three directories are created before the script runs. On success the returned ResponseVM
 * carries the parsed file path in Data; otherwise it carries a failure message.
 */
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using FensaTix.DomainObject.ViewModel;
using VelbeMex.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace DataManagerAPI.Service
{
    public static class DataParserService
    {
        #region Public Functions

        public static ResponseVM ParseRawData(
            string rawDataFilePath,
            int companyId,
            int dataType,
            int dataGranularity,
            int outputFileType,
            string parserPythonScriptName = null)
        {
            ResponseVM response;
            // The int is parsed through its string form, so a number with no named DataType member
            // still parses and lands in the default case, which returns a fresh ResponseVM.
            switch (Enum.Parse<DataType>(dataType.ToString()))
            {
                case DataType.SiteInOutData:
                    response = ParseSiteInOutData(
                        rawDataFilePath,
                        companyId,
                        dataGranularity,
                        outputFileType,
                        parserPythonScriptName
                        );
                    break;
                default:
                    response = new ResponseVM();
                    break;
            }

            return response;
        }

        /// <summary>
        /// Forwards to the full overload with outputFileType fixed at 0.
        /// </summary>
        public static ResponseVM ParseRawData(
            string rawDataFilePath,
            int companyId,
            int dataType,
            int dataGranularity,
            string parserPythonScriptName = null)
                => ParseRawData(rawDataFilePath, companyId, dataType, dataGranularity, 0, parserPythonScriptName);

        #endregion

        #region Private Functions

        private static ResponseVM ParseSiteInOutData(
            string rawDataFilePath,
            int companyId,
            int dataGranularity = 0,
            int outputFileType = 0,
            string parserPythonScriptName = null)
        {
            ResponseVM response = new ResponseVM();
            try
            {
                string rawDataFileName = Path.GetFileName(rawDataFilePath);
                string rawDataFileNameWithoutExtension = Path.GetFileNameWithoutExtension(rawDataFilePath);

                //Parsed data output file
                string ouputDirectory = Utility.Root() + "DataParser\\" + companyId + "\\Output";
                // For a raw file C:\in\data.csv and company 7 this gives
                // <root>DataParser\7\Output\Parsed-data.csv, keeping the original name and
                // extension.
                string parsedFilePath = ouputDirectory + "\\Parsed-" + rawDataFileName;

                //Response json which file path will be received from DataParser instance of python
                string resposeDirectory = Utility.Root() + "DataParser\\" + companyId + "\\Response";
                // For the same input this gives <root>DataParser\7\Response\Response-data.json,
                // replacing the extension with .json.
                string responseFilePath = resposeDirectory + "\\Response-" + rawDataFileNameWithoutExtension + ".json";

                //Progress json file which file path will be received from DataParser instance of python
                string progressDirectory = Utility.Root() + "DataParser\\" + companyId + "\\Progress";
                string progressFilePath = progressDirectory + "\\Progress-" + rawDataFileNameWithoutExtension + ".json";

                // The directories must exist before the script runs, since the script is given
                // paths inside them.
                Utility.CreateMultipleDirectoryIfNotExists(ouputDirectory);
                Utility.CreateMultipleDirectoryIfNotExists(resposeDirectory);
                Utility.CreateMultipleDirectoryIfNotExists(progressDirectory);

                // Only case 1 does any work; 0, 2 and any other value leave the response created
                // above untouched.
                switch (dataGranularity)
                {
                    //Hourly Parse
                    case 0:
                        break;

                    //5 Min Granularity
                    case 1:
                        // A null script name still yields an argument, because QuoteArgument turns
                        // null into an empty quoted string.
                        string pythonScriptFileName = parserPythonScriptName;
                        /*
                         * _inputFile = sys.argv[1]
                         * _outputFile = sys.argv[2]
                         * _responseFile = sys.argv[3]
                         * _progressFile = sys.argv[4]
                         */

                        List<string> argumentList = new List<string>()
                            {
                                QuoteArgument(pythonScriptFileName),
                                QuoteArgument(rawDataFilePath),
                                QuoteArgument(parsedFilePath),
                                QuoteArgument(responseFilePath),
                                QuoteArgument(progressFilePath)
                            };
                        // Order matters: the script name comes first and the four paths follow in
                        // the order the script reads them.
                        string arguments = string.Join(" ", argumentList);

                        response = PythonUtillity.RunScript(arguments, responseFilePath, false);
                        // A run reported as successful still counts only if the parsed file
                        // exists; otherwise it is marked unsuccessful with its own message, and a
                        // failed run keeps the message the script reported.
                        if (response.IsSuccessful && File.Exists(parsedFilePath))
                        {
                            // Data is set only here, so callers can read the parsed file path from
                            // it after success.
                            response.Data = parsedFilePath;
                        }
                        else if (response.IsSuccessful)
                        {
                            response.IsSuccessful = false;
                            response.Message = "Procees finished successfully but output file not found.";
                        }
                        break;

                    //15 Min Bucket
                    case 2:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors from building paths, creating directories or running the script become a
                // failed response instead of propagating.
                response.IsSuccessful = false;
                response.Message = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Wraps a value in double quotes so that it survives command-line splitting as a single
        /// argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                return "\"\"";
            }

            // Each backslash run before a quote is doubled and the quote escaped, so x\"y becomes
            // x\\\"y and the quote stays literal.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so that they do not escape the closing quote:
            // C:\dir\ becomes "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        #endregion
    }
}
