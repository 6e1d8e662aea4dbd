/*
 * Runs Python scripts as child processes for the API and turns the files they write into response
 * objects. Each public method picks an interpreter path, names or writes input and output files
 * under Utility.Root() and builds a command line. It then hands that command line to
 * ProcessRunner, which starts the process and, unless told to ignore the response, blocks until
 * the child's standard streams close. The caller then reads the JSON files the script wrote and
 * maps them into ApiResponse or ResponseWithDataVM results, and precount training also updates
 * PrecountTrainLogs rows. QuoteArgument and IsPathInsideDirectory are helpers that some methods
 * apply to the paths they pass on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using DataManagerAPI.ViewModels;
using VelbeMex.ViewModel;
using System.IO;
using Newtonsoft.Json;
using DataManagerAPI.Helpers;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Models;
using DataManagerAPI.EnumItem;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Holds one DataRetrieverService for its lifetime; every other member builds its paths per
    /// call, so the instance carries no other state between calls.
    /// </summary>
    public class ProcessManagerService
    {
        /// <summary>
        /// Used only by the two PythonProcessingFromPinot overloads, to look up branches and their
        /// local time and to post-process Pinot output.
        /// </summary>
        private DataRetrieverService dataRetrieverService;

        /// <summary>
        /// The context created here goes to DataRetrieverService and is not disposed by this class;
        /// PythonTrainPrecountModel opens its own short-lived contexts instead.
        /// </summary>
        public ProcessManagerService() {
            RetailCamControlPanelContext _Context = new RetailCamControlPanelContext();
            this.dataRetrieverService = new DataRetrieverService(_Context);
        }

        /// <summary>
        /// Wraps a value in double quotes so that standard Windows argument splitting reads it back
        /// as exactly one argument, whatever quotes or backslashes it contains; null is treated as
        /// empty and yields "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Each run of backslashes directly before a quote is doubled and the quote escaped, so
            // a\"b becomes a\\\"b, which the child parses back to a\"b.
            var escaped = Regex.Replace(value ?? "", @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled because the closing quote follows them, so C:\dir\
            // becomes C:\dir\\ and is not read as an escaped quote.
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Resolves both paths to absolute form, which collapses "." and ".." segments, then checks
        /// that the path starts with the base plus a separator, ignoring case; an empty or null
        /// base means the current directory.
        /// </summary>
        private static bool IsPathInsideDirectory(string path, string baseDirectory)
        {
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // The trailing separator stops a sibling such as PythonInputOccupancyFilesX from
                // passing as inside PythonInputOccupancyFiles by plain prefix matching.
                fullBase += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Starts the program described by thisProcessDetails and returns a new ProcessManagerVM
        /// carrying the ProcessStartInfo used plus any captured output or error text; exceptions in
        /// the body are caught and written to errors. With IgnoreReponse false it blocks until the
        /// child's standard output and error reach end of stream. With true it returns right after
        /// the start. When ProcessObservable is given, the new process id is reported to it before
        /// any output is read.
        /// </summary>
        public ProcessManagerVM ProcessRunner(ProcessManagerVM thisProcessDetails, KillPythonVMObservable ProcessObservable = null, bool IgnoreReponse = false)
        {
            var processResponse = new ProcessManagerVM();
            processResponse.psi = new ProcessStartInfo();
            try
            {
                Utility.WriteLogs(thisProcessDetails.programPath, "MiscLogs\\", "Default.txt");
                // An empty or missing program path returns early with "Program not found" in
                // errors and no process started; the returned psi then has no FileName.
                if (thisProcessDetails.programPath.IsNullOrEmpty() || !File.Exists(thisProcessDetails.programPath))
                {
                    processResponse.errors = "Program not found";
                    Utility.WriteLogs(DateTime.UtcNow.ToString() + " Program not found", "MiscLogs\\", "Default.txt");
                    return processResponse;
                }

                processResponse.psi.FileName = thisProcessDetails.programPath;
                processResponse.psi.Arguments = thisProcessDetails.arguments;
                // One flag chooses between two modes: shell execution with no redirection, or a
                // direct start with both streams redirected for capture. .NET only allows
                // redirection when UseShellExecute is false, which is why both settings derive
                // from IgnoreReponse.
                processResponse.psi.UseShellExecute = IgnoreReponse;
                processResponse.psi.CreateNoWindow = true;
                processResponse.psi.RedirectStandardOutput = !IgnoreReponse;
                processResponse.psi.RedirectStandardError = !IgnoreReponse;
                Utility.WriteLogs(DateTime.UtcNow.ToString() + " going to start process", "MiscLogs\\", "Default.txt");
                // Disposing the Process object at the end of this block releases the handle only
                // and does not stop the child, so a process started with IgnoreReponse true keeps
                // running after this method returns.
                using (var process = Process.Start(processResponse.psi))
                {
                    var processId = process.Id;
                    // The id is reported only when an observable is supplied and the id is
                    // non-zero; the observable receives a KillPythonVM that pairs the id with the
                    // observable's own TargetObjectJsonString.
                    if (!ProcessObservable.IsNullOrEmpty() && processId != 0)
                    {
                        var thisProcessVM = new KillPythonVM();
                        thisProcessVM.ProcessId = processId;
                        thisProcessVM.TargetObjectJsonString = ProcessObservable.TargetObjectJsonString;
                        ProcessObservable.TrackPrecountTrainingPID(thisProcessVM);
                    }
                    if (!IgnoreReponse)
                    {
                        // Standard output is read asynchronously while standard error is drained
                        // synchronously, so the child cannot stall on a full pipe for one stream
                        // while the other is being read to its end.
                        var standardOutputTask = process.StandardOutput.ReadToEndAsync();
                        // The error text is appended after a newline, so errors contains at least
                        // "\n" after any captured run, even when the child wrote nothing to
                        // standard error.
                        processResponse.errors = processResponse.errors + "\n" + process.StandardError.ReadToEnd();
                        // Result blocks until the asynchronous read of standard output has reached
                        // end of stream.
                        processResponse.results = processResponse.results + standardOutputTask.Result;
                        Utility.WriteLogs(DateTime.UtcNow.ToString() + " " + processResponse.errors, "MiscLogs\\", "Default.txt");
                        Utility.WriteLogs(DateTime.UtcNow.ToString() + " " + processResponse.results, "MiscLogs\\", "Default.txt");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including a failed start, replaces errors with the exception
                // details; results keep whatever was captured before the failure.
                processResponse.errors = ex.GetExceptionDetails();
                Utility.WriteLogs(DateTime.UtcNow.ToString() + " " + processResponse.errors, "MiscLogs\\", "Default.txt");
            }
            return processResponse;
        }


        /// <summary>
        /// Writes a branch's past occupancy samples to data.json, runs post_count.py on them and
        /// returns the list the script produced. Success needs the script to write a response.json
        /// whose IsSuccessful is true, and the data itself is then read from output.txt. A missing
        /// response file gives Status 500. A response file with IsSuccessful false sets neither
        /// Status nor Data.
        /// </summary>
        public async Task<ApiResponse> PythonProcessingForLiveOccupancy(List<OccupancyForPython> pastData, long branchId)
        {
            ApiResponse pythonProcessingResponse = new ApiResponse();
            try
            {
                long processedLiveOccupancyValue = 0;
                // The blocking file and process work runs on a thread-pool thread; the lambda
                // writes straight into the captured pythonProcessingResponse, and exceptions
                // thrown inside it surface at this await and land in the catch below.
                await Task.Run(() =>
                {
                    // Create json input file

                    string pythonInputDirectory = Utility.Root() + "PythonInputOccupancyFiles/" + branchId.ToString() + "/";
                    // Each branch has one fixed input path, so calls for the same branch overwrite
                    // the same data.json.
                    string pythonInputPath = pythonInputDirectory + "data.json";
                    Utility.CreateMultipleDirectoryIfNotExists(pythonInputDirectory);
                    File.WriteAllText(pythonInputPath, JsonConvert.SerializeObject(pastData, Formatting.Indented));

                    ProcessImportedFileResponse readOutputObject = new ProcessImportedFileResponse();
                    // Setup Processes
                    string pythonProgramFilePath = "";
                    string pythonOutputDirectory = Utility.Root() + "PythonOutputOccupancyFiles/" + branchId.ToString() + "/";
                    // An attached debugger selects a fixed development interpreter; otherwise
                    // Utility.PythonProgramPath resolves one from ProgramFiles/Python3 under the
                    // parent of Utility.Root(). The same choice is repeated in the methods below.
                    if (Debugger.IsAttached)
                    {
                        pythonProgramFilePath = @"C:\Python37\python.exe"; //Development
                    }
                    else
                    {
                        pythonProgramFilePath = Utility.PythonProgramPath(new DirectoryInfo(Utility.Root()).Parent.FullName + "/ProgramFiles/Python3/python.exe");
                    }
                    Utility.CreateMultipleDirectoryIfNotExists(pythonOutputDirectory);
                    string pythonOutputFileName = "response.json";
                    string pythonresponseFileName = "output.txt";
                    string PythonScriptPath = Utility.CodeInjectionParentPath + "Python/post_count.py";
                    // The order is script, input JSON, data output file, status response file;
                    // each is wrapped in plain quotes so paths with spaces stay single arguments.
                    List<string> runParameters = new List<string>{
                        "\"" + PythonScriptPath + "\"",
                        "\"" + pythonInputPath + "\"",
                        "\"" + pythonOutputDirectory + pythonresponseFileName +"\"",
						"\"" + pythonOutputDirectory + pythonOutputFileName+ "\""

                    };

                    // processResponseFilePath points at output.txt, the data file; the status file
                    // response.json is read separately by name below.
                    ProcessManagerVM startInfo = new ProcessManagerVM()
                    {
                        programPath = pythonProgramFilePath,
                        arguments = string.Join(" ", runParameters),
                        processResponseFilePath = pythonOutputDirectory + pythonresponseFileName
                    };

                    Utility.WriteLogs(pythonProgramFilePath, "MiscLogs\\", "Default.txt");
                    Utility.WriteLogs(startInfo.arguments, "MiscLogs\\", "Default.txt");
                    Utility.WriteLogs(startInfo.processResponseFilePath, "MiscLogs\\", "Default.txt");
                    // A missing input file after the write above gives Status 500 without starting
                    // the process.
                    if (!File.Exists(pythonInputPath))
                    {
                        Utility.WriteLogs("Input not found", "MiscLogs\\", "Default.txt");
                        pythonProcessingResponse.Status = 500;
                        pythonProcessingResponse.Error = "Python process failed";
                    }
                    else
                    {
                        // The returned details are not inspected; success is judged only from the
                        // files the script leaves behind.
                        var detailsForPython = ProcessRunner(startInfo);
                        var thisDataCleaner = new Utility.ConvertFileContentToObjects<ProcessImportedFileResponse>();
                        // A missing response.json yields null, which takes the failure branch
                        // below.
                        readOutputObject = File.Exists(pythonOutputDirectory + pythonOutputFileName)
                            ? thisDataCleaner.MapContentToObject(pythonOutputDirectory + pythonOutputFileName) : null;
                        if (!readOutputObject.IsNullOrEmpty())
                        {
                            if (readOutputObject.IsSuccessful)
                            {
                                // output.txt must hold a JSON array of OccupancyForPython; a
                                // malformed file throws and is reported through the outer catch as
                                // Status 500 with the exception details.
                                List<OccupancyForPython> data = JsonConvert.DeserializeObject<List<OccupancyForPython>>(File.ReadAllText(startInfo.processResponseFilePath));

                                pythonProcessingResponse.Data = data;
                                DirectoryInfo thisSandBox = new DirectoryInfo(pythonOutputDirectory);

                            }

                        }
                        else
                        {
                            pythonProcessingResponse.Status = 500;
                            pythonProcessingResponse.Error = "Python process failed";
                        }


                    }
                });
            }
            catch (Exception e)
            {
                pythonProcessingResponse.Status = 500;
                pythonProcessingResponse.Error = e.GetExceptionDetails();
            }
            return pythonProcessingResponse;
        }

        /// <summary>
        /// Pulls metric data for a list of IDs by running pull_data.py through TriggerPython.py and
        /// passing the decoded rows to DataRetrieverService.processPinotOutput. Errors inside the
        /// try are only logged, and the method then returns an empty list.
        /// </summary>
        public IEnumerable<DataRetrieverDataObject> PythonProcessingFromPinot(DataRetrieverTypeVM dataToObtain, string processName = "")
        {
            var guid = Guid.NewGuid().ToString();

            string sandboxDirectory = Utility.Root() + "PythonOutputFiles/" + ((int)dataToObtain.ObtainLevel.Value).ToString() + "/" + guid + "/";
            var obtainData = new List<DataRetrieverDataObject>();
            // With no start date, StartDate is set to the branch's current local date and EndDate
            // to the next day, both as dd/MM/yyyy. The branch is found from the first ID, and
            // because this runs before the try, an empty IDs list or a failed lookup throws to the
            // caller.
            if (dataToObtain.StartDate.IsNullOrEmpty())
            {
                var branch = this.dataRetrieverService.getBranch((int)(dataToObtain.DataLevel), dataToObtain.IDs.First().ToString());
                var branchLocalTime = this.dataRetrieverService.getBranchLocalTime(branch.Id, true);
                dataToObtain.StartDate = branchLocalTime.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                dataToObtain.EndDate = branchLocalTime.AddDays(1).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            }
            // Date-times are formatted as yyyy-MM-dd HH:mm:ss and the IDs joined with commas, so
            // IDs 3 and 7 give TypeId "3,7"; the model reads StartDateTime and EndDateTime, not
            // the StartDate strings set above.
            var model = new DataRetrievalViewModel
            {
                Type = (int)dataToObtain.DataLevel,
                TypeId = String.Join(",", dataToObtain.IDs),
                MetricCode = dataToObtain.MetricCode,
                StartDateTime = dataToObtain.StartDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                EndDateTime = dataToObtain.EndDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                Interval = dataToObtain.DataInterval,
                IntervalValue = dataToObtain.DataIntervalValue
            };
            try
            {


                ProcessImportedFileResponse readOutputObject = new ProcessImportedFileResponse();

                string pythonProgramFilePath = "";
                // The directory is keyed only by obtain level and first ID, so calls sharing both
                // use the same output.json.
                string pythonOutputDirectory = Utility.Root() + "PythonOutputFiles/" + ((int)dataToObtain.ObtainLevel.Value).ToString() + "/" + dataToObtain.IDs.First() + "/";
                if (Debugger.IsAttached)
                {
                    pythonProgramFilePath = @"C:\Python37\python.exe"; //Development
                }
                else
                {
                    pythonProgramFilePath = Utility.PythonProgramPath(new DirectoryInfo(Utility.Root()).Parent.FullName + "/ProgramFiles/Python3/python.exe");
                }
                string PythonTriggerPath = Utility.CodeInjectionParentPath + "Python/TriggerPython.py";
                Utility.CreateMultipleDirectoryIfNotExists(pythonOutputDirectory);
                string pythonOutputFileName = "output.json";
                string pythonOutputFilePath = pythonOutputDirectory + pythonOutputFileName;
                string PythonScriptPath = Utility.CodeInjectionParentPath + "Python/pinot/pull_data.py";
                // The fourth argument is the model turned into a string with CRLF pairs removed,
                // then passed through ConvertModelToString once more; it is appended without extra
                // quotes, so that result must already form a single command-line token.
                List<string> runParameters = new List<string>{
                        "\"" + PythonTriggerPath + "\"",
                        "\"" + PythonScriptPath + "\"",
                        "\"" + pythonOutputFilePath + "\"",
                        Utility.ConvertModelToString(Utility.ConvertModelToString(model, false).Replace("\r\n", ""), false)

                    };

                ProcessManagerVM startInfo = new ProcessManagerVM()
                {
                    programPath = pythonProgramFilePath,
                    arguments = string.Join(" ", runParameters),
                    processResponseFilePath = pythonOutputFilePath
                };
                var detailsForPython = ProcessRunner(startInfo);
                // The output file is read as a wrapper whose Data is a list of untyped rows;
                // processPinotOutput shapes them using the model's type, its comma-joined ID
                // string and the original request.
                var result = Utility.ReadJsonFromFile<ResponseWithDataVM<List<object>>>(pythonOutputFilePath);
                obtainData = dataRetrieverService.processPinotOutput(model.Type, model.TypeId, dataToObtain, result.Data);
            }
            catch (Exception e)
            {
                Utility.WriteLogs(DateTime.UtcNow.ToString() + " " + e.GetExceptionDetails(), "MiscLogs\\", "Default.txt");
            }


            return obtainData;
        }

        /// <summary>
        /// Runs the same pull_data.py pipeline for a DataRetrieverInputVM but returns the script's
        /// decoded JSON as-is instead of post-processing it. On failure inside the try, the
        /// returned object carries the exception details in ErrorMessage.
        /// </summary>
        public ResponseWithDataVM<object> PythonProcessingFromPinot(DataRetrieverInputVM dataToObtain, string processName = "")
        {
            var guid = Guid.NewGuid().ToString();

            string sandboxDirectory = Utility.Root() + "PythonOutputFiles/Pinot/" + dataToObtain.Type.ToString() + "/" + guid + "/";
            var obtainData = new ResponseWithDataVM<object>();
            // With no start time, the window spans the current local time of every requested
            // branch: the earliest becomes the start and the latest plus one day the end. For
            // example, local times of 07:00 and 20:00 give a window from 07:00 to 20:00 on the
            // next day. Timezone names containing "tmz" are replaced with "UTC".
            if (dataToObtain.StartDateTime.IsNullOrEmpty())
            {
                var branches = this.dataRetrieverService.getBranches((int)(dataToObtain.Type), dataToObtain.TypeIds);
                var localtime = new List<DateTime>();
                branches.ForEach(branch => localtime.Add(Utility.GetLocalDateTime(DateTime.UtcNow, !branch.Timezone.Contains("tmz") ? branch.Timezone : "UTC")));
                // If no branches come back, Min throws InvalidOperationException, and since this
                // runs before the try, the exception reaches the caller.
                dataToObtain.StartDateTime = localtime.Min();
                dataToObtain.EndDateTime = localtime.Max().AddDays(1);
            }
            var model = new DataRetrievalViewModel
            {
                Type = (int)dataToObtain.Type,
                TypeId = String.Join(",", dataToObtain.TypeIds),
                MetricCode = dataToObtain.MetricCode,
                StartDateTime = dataToObtain.StartDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                EndDateTime = dataToObtain.EndDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                Interval = dataToObtain.DataInterval.ToString().ToUpper(),
                IntervalValue = dataToObtain.DataIntervalValue
            };
            try
            {
                ProcessImportedFileResponse readOutputObject = new ProcessImportedFileResponse();

                string pythonProgramFilePath = "";
                string pythonOutputDirectory = Utility.Root() + "PythonOutputFiles/Pinot/" + dataToObtain.Type.ToString() + "/" + dataToObtain.TypeIds.First() + "/";
                if (Debugger.IsAttached)
                {
                    pythonProgramFilePath = @"C:\Python37\python.exe"; //Development
                }
                else
                {
                    pythonProgramFilePath = Utility.PythonProgramPath(new DirectoryInfo(Utility.Root()).Parent.FullName + "/ProgramFiles/Python3/python.exe");
                }
                string PythonTriggerPath = Utility.CodeInjectionParentPath + "Python/TriggerPython.py";
                Utility.CreateMultipleDirectoryIfNotExists(pythonOutputDirectory);
                // Prefixing processName gives callers with the same type and first ID separate
                // output files; with the default empty name the file is plain output.json.
                string pythonOutputFileName = processName + "output.json";
                string pythonOutputFilePath = pythonOutputDirectory + pythonOutputFileName;
                string PythonScriptPath = Utility.CodeInjectionParentPath + "Python/pinot/pull_data.py";
                List<string> runParameters = new List<string>{
                        "\"" + PythonTriggerPath + "\"",
                        "\"" + PythonScriptPath + "\"",
                        "\"" + pythonOutputFilePath + "\"",
                        Utility.ConvertModelToString(Utility.ConvertModelToString(model, false).Replace("\r\n", ""), false)

                    };

                ProcessManagerVM startInfo = new ProcessManagerVM()
                {
                    programPath = pythonProgramFilePath,
                    arguments = string.Join(" ", runParameters),
                    processResponseFilePath = pythonOutputFilePath
                };
                var detailsForPython = ProcessRunner(startInfo);
                // The file is read straight into the return value, replacing the empty response
                // created above.
                obtainData = Utility.ReadJsonFromFile<ResponseWithDataVM<object>>(pythonOutputFilePath);
            }
            catch (Exception e)
            {
                obtainData.ErrorMessage = e.GetExceptionDetails();
                Utility.WriteLogs(DateTime.UtcNow.ToString() + " " + obtainData.ErrorMessage, "MiscLogs\\", "Default.txt");
            }


            return obtainData;
        }

        /// <summary>
        /// Serializes an analysis request for one branch, runs the named Python script on it and
        /// maps the script's data output to a response type chosen by the request's runtime class.
        /// The file paths are built from the caller's branchid, MetricCode and processName. Each
        /// path is checked against its base directory before its directory is created. A rejected
        /// path returns Status 500 and no process is started.
        /// </summary>
        public async Task<ApiResponse> PythonAnalyzeData<T>(T DataInputJson, string branchid, string processName, string pythonFileName) where T : TypeMetricVM
        {
            ApiResponse pythonResponse = new ApiResponse();
            try
            {
                await Task.Run(() =>
                {
                    string pythonInputDirectory = Utility.Root() + "PythonInputOccupancyFiles/" + branchid + "/";
                    string pythonInputPath = pythonInputDirectory + DataInputJson.MetricCode + "_" + processName + "DataInput.json";
                    // For example, a branchid of ..\..\x resolves outside
                    // PythonInputOccupancyFiles and fails here, while a branchid of 12 stays
                    // inside and passes.
                    if (!IsPathInsideDirectory(pythonInputPath, Utility.Root() + "PythonInputOccupancyFiles/"))
                    {
                        Utility.WriteLogs("Input path not valid", "MiscLogs\\", "Default.txt");
                        pythonResponse.Status = 500;
                        pythonResponse.Error = "Python process failed";
                        // return leaves only the lambda; the method still reaches its own return
                        // with the 500 status set here.
                        return;
                    }
                    Utility.CreateMultipleDirectoryIfNotExists(pythonInputDirectory);
                    File.WriteAllText(pythonInputPath, JsonConvert.SerializeObject(DataInputJson, Formatting.Indented));
                    ProcessImportedFileResponse readOutputObject = new ProcessImportedFileResponse();
                    // Setup Processes
                    string pythonProgramFilePath = "";
                    string pythonOutputDirectory = Utility.Root() + "PythonOutputOccupancyFiles/" + branchid + "/";
                    if (Debugger.IsAttached)
                    {
                        pythonProgramFilePath = @"C:\Python37\python.exe"; //Development
                    }
                    else
                    {
                        pythonProgramFilePath = Utility.PythonProgramPath(new DirectoryInfo(Utility.Root()).Parent.FullName + "/ProgramFiles/Python3/python.exe");
                    }
                    string pythonOutputFileName = processName + "_response.json";
                    string pythonresponseFileName = DataInputJson.MetricCode + "_" + processName + "DataOutput.txt";
                    string pythonOutputBaseDirectory = Utility.Root() + "PythonOutputOccupancyFiles/";
                    if (!IsPathInsideDirectory(pythonOutputDirectory + pythonOutputFileName, pythonOutputBaseDirectory)
                        || !IsPathInsideDirectory(pythonOutputDirectory + pythonresponseFileName, pythonOutputBaseDirectory))
                    {
                        Utility.WriteLogs("Output path not valid", "MiscLogs\\", "Default.txt");
                        pythonResponse.Status = 500;
                        pythonResponse.Error = "Python process failed";
                        return;
                    }
                    Utility.CreateMultipleDirectoryIfNotExists(pythonOutputDirectory);
                    string PythonScriptPath = Utility.CodeInjectionParentPath + "Python/" + pythonFileName;
                    // QuoteArgument escapes each path so that embedded quotes or trailing
                    // backslashes cannot split or merge arguments.
                    List<string> runParameters = new List<string>{
                        QuoteArgument(PythonScriptPath),
                        QuoteArgument(pythonInputPath),
                        QuoteArgument(pythonOutputDirectory + pythonresponseFileName),
						QuoteArgument(pythonOutputDirectory + pythonOutputFileName)

                    };

                    ProcessManagerVM startInfo = new ProcessManagerVM()
                    {
                        programPath = pythonProgramFilePath,
                        arguments = string.Join(" ", runParameters),
                        processResponseFilePath = pythonOutputDirectory + pythonresponseFileName
                    };

                    Utility.WriteLogs(pythonProgramFilePath, "MiscLogs\\", "Default.txt");
                    Utility.WriteLogs(startInfo.arguments, "MiscLogs\\", "Default.txt");
                    Utility.WriteLogs(startInfo.processResponseFilePath, "MiscLogs\\", "Default.txt");
                    if (!File.Exists(pythonInputPath))
                    {
                        Utility.WriteLogs("Input not found", "MiscLogs\\", "Default.txt");
                        pythonResponse.Status = 500;
                        pythonResponse.Error = "Python process failed";
                    }
                    else
                    {
                        var detailsForPython = ProcessRunner(startInfo);
                        var thisDataCleaner = new Utility.ConvertFileContentToObjects<ProcessImportedFileResponse>();
                        readOutputObject = File.Exists(pythonOutputDirectory + pythonOutputFileName)
                            ? thisDataCleaner.MapContentToObject(pythonOutputDirectory + pythonOutputFileName) : null;
                        if (!readOutputObject.IsNullOrEmpty())
                        {
                            if (readOutputObject.IsSuccessful)
                            {
                                // Dispatch uses the exact runtime class name, so any other
                                // TypeMetricVM, including a subclass of either listed type,
                                // matches no case and leaves Data and Status unset.
                                switch (DataInputJson.GetType().Name)
                                {
                                    case "PythonAnalysisInputVM":

                                        // The data file named by processResponseFilePath ends in
                                        // .txt but is deserialized as JSON.
                                        PythonSiteHealthCheckResponse data = JsonConvert.DeserializeObject<PythonSiteHealthCheckResponse>(File.ReadAllText(startInfo.processResponseFilePath));

                                        pythonResponse.Data = data;
                                        break;
                                    case "PythonPredictiveInputVM":
                                        PythonPredictiveResponse predictiveData = JsonConvert.DeserializeObject<PythonPredictiveResponse>(File.ReadAllText(startInfo.processResponseFilePath));
                                        pythonResponse.Data = predictiveData;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            pythonResponse.Status = 500;
                            pythonResponse.Error = "Python process failed";
                        }


                    }
                });
            }
            catch (Exception ex)
            {
                pythonResponse.Status = 500;
                pythonResponse.Error = ex.GetExceptionDetails();
            }
            return pythonResponse;
        }


        /// <summary>
        /// Launches a Python 3 script over a database view chosen from granularity and interval,
        /// without waiting for it or reading any result. The empty catch swallows every exception,
        /// so the caller gets no signal of failure.
        /// </summary>
        public void Python3AnalyzeData(PythonProcessDataType Type, DataRetrievalLevel Granularity, DataRetrievalInterval Interval, string pythonFileName, List<string> TypeIds, List<string> Dates)
        {
            try
            {
                string pythonProcessDirectory = Utility.GetPythonProcessDirectory(Type);
                string filePath = pythonProcessDirectory + Utility.GetPythonProcessFileName(Granularity);
                string responseFilePath = pythonProcessDirectory + Granularity.ToString() + "_response.json";
                Utility.CreateMultipleDirectoryIfNotExists(pythonProcessDirectory);
                // Setup Processes
                string PythonScriptPath = Utility.CodeInjectionParentPath + "Python/" + pythonFileName;
                string dbViewName = Utility.GetDBViewName(Granularity, Interval);

                string pythonProgramFilePath = "";
                if (Debugger.IsAttached)
                {
                    pythonProgramFilePath = @"C:\Python37\python.exe"; //Development
                }
                else
                {
                    pythonProgramFilePath = Utility.PythonProgramPath(new DirectoryInfo(Utility.Root()).Parent.FullName + "/ProgramFiles/Python3/python.exe");
                }

                // Options go in this order: script, --input view, --output file, --response file,
                // then the optional lists; the view name is appended unquoted, so it has to be a
                // single token.
                List<string> runParameters = new List<string>();
                runParameters.Add("\"" + PythonScriptPath + "\"");
                runParameters.Add("--input " + dbViewName);
                runParameters.Add("--output \"" + filePath + "\"");
                runParameters.Add("--response \"" + responseFilePath + "\"");
                // --branchId is added only inside the dates branch, so branch IDs are dropped when
                // Dates is empty. Each value is quoted on its own after the flag, so dates d1 and
                // d2 give --localdate "d1" "d2". A null Dates, or a null TypeIds when dates are
                // present, throws here and is swallowed below.
                if (Dates.Count() > 0)
                {
                    runParameters.Add("--localdate " + String.Join(" ", Dates.Select(QuoteArgument)));
                    if (TypeIds.Count() > 0)
                    {
                        runParameters.Add("--branchId " + String.Join(" ", TypeIds.Select(QuoteArgument)));
                    }
                }
                ProcessManagerVM startInfo = new ProcessManagerVM()
                {
                    programPath = pythonProgramFilePath,
                    arguments = string.Join(" ", runParameters),
                };

                Utility.WriteLogs(pythonProgramFilePath, "MiscLogs\\", "Default.txt");
                Utility.WriteLogs(startInfo.arguments, "MiscLogs\\", "Default.txt");
                // IgnoreReponse true starts the script through the shell without redirection and
                // returns at once, so the output and response files may not exist yet when this
                // method ends.
                var detailsForPython = ProcessRunner(startInfo, null, true);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs a script through TriggerPython.py under the Python 2 interpreter and decodes its
        /// JSON output as ResponseWithDataVM&lt;T&gt;. Each call gets a fresh GUID-named sandbox
        /// under the given type, so concurrent calls do not share an output file. The finally block
        /// deletes that sandbox whether the run succeeds or fails.
        /// </summary>
        public async Task<ResponseWithDataVM<T>> PythonProcessing<T>(string pythonScriptFilePath, string type, Object arguments = null)
        {
            ResponseWithDataVM<T> response = new ResponseWithDataVM<T>();
            string thisFunctionGUID = Guid.NewGuid().ToString();
            string sandboxOutputDirectory = Utility.Root() + "PythonOutputFiles/" + type + "/" + thisFunctionGUID + "/";
            try
            {
                await Task.Run(() =>
                {
                    ProcessImportedFileResponse triggerPythonResponse = new ProcessImportedFileResponse();

                    string pythonProgramFilePath = "";
                    // Unlike the other methods, this one uses the Python 2 locations, both for the
                    // development interpreter and under ProgramFiles/Python.
                    if (Debugger.IsAttached)
                    {
                        pythonProgramFilePath = @"C:\Python27\python.exe"; //Development
                    }
                    else
                    {
                        pythonProgramFilePath = Utility.PythonProgramPath(new DirectoryInfo(Utility.Root()).Parent.FullName + "/ProgramFiles/Python/python.exe");
                    }

                    string PythonTriggerPath = Utility.CodeInjectionParentPath + "/Python/TriggerPython.py";

                    Utility.CreateMultipleDirectoryIfNotExists(sandboxOutputDirectory);
                    string thisPythonOutputFilename = "output.json";
                    string thisPythonOutputFilePath = sandboxOutputDirectory + thisPythonOutputFilename;
                    // arguments defaults to null; it goes through the same two-step
                    // ConvertModelToString conversion as the Pinot model and is appended unquoted.
                    List<string> runParameters = new List<string>{
                        "\"" + PythonTriggerPath + "\"",
                        "\"" + pythonScriptFilePath + "\"",
                        "\"" + thisPythonOutputFilePath + "\"",
                        Utility.ConvertModelToString(Utility.ConvertModelToString(arguments, false).Replace("\r\n", ""), false)
                    };
                    ProcessManagerVM startInfo = new ProcessManagerVM()
                    {
                        programPath = pythonProgramFilePath,
                        arguments = string.Join(" ", runParameters),
                        processResponseFilePath = thisPythonOutputFilePath
                    };

                    ProcessManagerVM triggerPythonResponseObject = ProcessRunner(startInfo);
                    // The read happens inside the task, before the sandbox is deleted; if it
                    // throws, response keeps the empty object from above and gets ErrorMessage
                    // set.
                    response = Utility.ReadJsonFromFile<ResponseWithDataVM<T>>(thisPythonOutputFilePath);
                });
            }
            catch (Exception e)
            {
                response.ErrorMessage = e.GetExceptionDetails();
            }
            finally
            {
                // Deletion runs only after the awaited task has completed or failed, so
                // ProcessRunner has already returned for the launched script.
                Utility.DeleteDirectoryIfExists(sandboxOutputDirectory);
            }
            return response;
        }

        /// <summary>
        /// Trains a precount model by running train_precount.py on a minute-data file, tracking
        /// progress in a PrecountTrainLogs row keyed by Type, TypeId and PrecountType. The row is
        /// set to Training before the script starts. It then becomes Trained or goes back to None,
        /// according to the status the script writes in response.json. The method returns "called"
        /// in every case and only logs failures.
        /// </summary>
        public async Task<string> PythonTrainPrecountModel(string PathToMinuteData, TrainPreCountPayload payload)
        {
            try
            {
                await Task.Run(() =>
                {
                    // The model path is relative to Utility.Root() with forward slashes turned
                    // into backslashes, so m/x becomes m\x under the root; response.json is
                    // written in the same directory as the model file.
                    var modelFile = Utility.Root() + payload.TrainedModelOutput.Replace("/", @"\");
                    var assetPath = Utility.CodeInjectionParentPath + "Python/train_precount.py";

                    var logDirectory = Path.GetDirectoryName(modelFile);
                    var logPath = logDirectory + "/" + "response.json";
                    PythonPrecountTrainingResponse responsePoints = new PythonPrecountTrainingResponse();
                    Utility.CreateMultipleDirectoryIfNotExists(logDirectory);
                    List<string> runParameters = new List<string>
                    {
                        QuoteArgument(assetPath),
                        QuoteArgument(PathToMinuteData),
                        QuoteArgument(modelFile),
                        QuoteArgument(logPath)
                    };
                    string programPath = "";
                    if (Debugger.IsAttached)
                    {
                        programPath = @"C:\Python37\python.exe"; //Development
                    }
                    else
                    {
                        programPath = Utility.PythonProgramPath(new DirectoryInfo(Utility.Root()).Parent.FullName + "/ProgramFiles/Python3/python.exe");
                    }
                    ProcessManagerVM startInfo = new ProcessManagerVM()
                    {
                        programPath = programPath,
                        arguments = string.Join(" ", runParameters),
                    };

                    // A missing minute-data file is only logged; no row is touched and no process
                    // runs.
                    if (!File.Exists(PathToMinuteData))
                    {
                        Utility.WriteLogs("Input file not found (Type: " + payload.Type.ToString() + ", TypeId: " + payload.TypeId.ToString() + ", PrecountType: " + payload.PrecountType.ToString() + ")", "MiscLogs\\", "Default.txt");
                    }
                    else
                    {
                        PrecountTrainLogs thisTrainLog = null;
                        using (RetailCamControlPanelContext _Context = new RetailCamControlPanelContext())
                        {
                            // An existing row for the same key is switched back to Training,
                            // otherwise a new row is added with CreateDateTime in UTC; SaveChanges
                            // commits the Training status before the script starts.
                            var thisExistingLog = _Context.PrecountTrainLogs.Where(w => w.TypeId == payload.TypeId && w.Type == payload.Type && w.PrecountType == payload.PrecountType).FirstOrDefault();
                            if (!thisExistingLog.IsNullOrEmpty())
                            {
                                thisExistingLog.PrecountTrainingStatus = (int)PrecountTrainingStatus.Training;
                                thisTrainLog = thisExistingLog;
                            }
                            else
                            {
                                var thisNewRecord = new PrecountTrainLogs()
                                {
                                    Type = payload.Type,
                                    TypeId = payload.TypeId,
                                    PrecountType = payload.PrecountType,
                                    CreateDateTime = DateTime.UtcNow,
                                    PrecountTrainingStatus = (int)PrecountTrainingStatus.Training
                                };
                                _Context.PrecountTrainLogs.Add(thisNewRecord);
                                thisTrainLog = thisNewRecord;
                            }
                            _Context.SaveChanges();
                        }
                        // thisTrainLog is assigned in both branches above.
                        if (!thisTrainLog.IsNullOrEmpty())
                        {
                            // The observable carries the serialized row, and ProcessRunner hands
                            // it the child's process id through TrackPrecountTrainingPID, pairing
                            // the running process with this row for the PrecountTraining observer.
                            KillPythonVMObservable ProcessObservable = new KillPythonVMObservable();
                            KillPythonVMObserver ProcessObserver = new KillPythonVMObserver("PrecountTraining");
                            ProcessObservable.TargetObjectJsonString = thisTrainLog.Serialize();
                            ProcessObserver.Subscribe(ProcessObservable);
                            var thisProcess = ProcessRunner(startInfo, ProcessObservable);
                        }
                        else
                        {
                            var thisProcess = ProcessRunner(startInfo);
                        }

                        var thisDataCleaner = new Utility.ConvertFileContentToObjects<PythonPrecountTrainingResponse>();
                        // A missing response.json leads only to a log entry, leaving the row at
                        // Training.
                        responsePoints = File.Exists(logPath)
                            ? thisDataCleaner.MapContentToObject(logPath) : null;
                        if (!responsePoints.IsNullOrEmpty())
                        {
                            // Status is trimmed and compared case-sensitively with "done" and
                            // "failed"; a missing status becomes a placeholder that matches
                            // neither. errorMessage always gets a UTC timestamp prefix.
                            var status = !responsePoints.status.IsNullOrEmpty() ? responsePoints.status.Trim() : " No status return from python script";
                            var errorMessage = !responsePoints.errorMessage.IsNullOrEmpty() ? DateTime.UtcNow.ToString() + " " + responsePoints.errorMessage.Trim() : DateTime.UtcNow.ToString() + " No error message return from python script";
                            Utility.WriteProcessTerminatorLogs(DateTime.UtcNow.ToString() + " Precount training process ended, PrecountTrainLogs (RowId: " + thisTrainLog.RowId + " Type: " + thisTrainLog.Type.ToString() + ", TypeId: " + thisTrainLog.TypeId.ToString() + ", PrecountType: " + thisTrainLog.PrecountType.ToString() + ")", "MiscLogs\\", "ProcessTerminator.txt");
                            if (status == "done")
                            {
                                // Each outcome opens a fresh context and re-reads the row by key
                                // instead of reusing thisTrainLog, whose context was disposed
                                // above.
                                using (RetailCamControlPanelContext __Context = new RetailCamControlPanelContext())
                                {
                                    var thisRecord = __Context.PrecountTrainLogs.Where(w => w.TypeId == payload.TypeId && w.Type == (int)payload.Type && w.PrecountType == (int)payload.PrecountType).FirstOrDefault();
                                    if (!thisRecord.IsNullOrEmpty())
                                    {
                                        thisRecord.PrecountTrainingStatus = (int)PrecountTrainingStatus.Trained;
                                    }
                                    __Context.SaveChanges();
                                    Utility.WriteProcessTerminatorLogs(DateTime.UtcNow.ToString() + " Precount training success, no kill command received in during training (RowId: " + thisRecord.RowId + " Type: " + thisRecord.Type.ToString() + ", TypeId: " + thisRecord.TypeId.ToString() + ", PrecountType: " + thisRecord.PrecountType.ToString() + ")", "MiscLogs\\", "ProcessTerminator.txt");

                                }
                            }
                            else if (status == "failed")
                            {
                                using (RetailCamControlPanelContext _Context = new RetailCamControlPanelContext())
                                {
                                    var thisRecord = _Context.PrecountTrainLogs.Where(w => w.TypeId == payload.TypeId && w.Type == payload.Type && w.PrecountType == payload.PrecountType).FirstOrDefault();
                                    if (!thisRecord.IsNullOrEmpty())
                                    {
                                        // A failed run resets the row to None and stores the
                                        // timestamped error text in Log.
                                        thisRecord.PrecountTrainingStatus = (int)PrecountTrainingStatus.None;
                                        thisRecord.Log = errorMessage;
                                    }
                                    _Context.SaveChanges();
                                }
                                Utility.WriteLogs(DateTime.UtcNow.ToString() + " Python training response not successful (Type: " + payload.Type.ToString() + ", TypeId: " + payload.TypeId.ToString() + ", PrecountType: " + payload.PrecountType.ToString() + "), python response status: " + status + " Error Message: " + errorMessage, "MiscLogs\\", "Default.txt");
                            }
                            else
                            {
                                // Any other status, including the placeholder for a missing one,
                                // updates the row as a failure does but is logged as the script
                                // having hit its own error handler.
                                using (RetailCamControlPanelContext _Context = new RetailCamControlPanelContext())
                                {
                                    var thisRecord = _Context.PrecountTrainLogs.Where(w => w.TypeId == payload.TypeId && w.Type == payload.Type && w.PrecountType == payload.PrecountType).FirstOrDefault();
                                    if (!thisRecord.IsNullOrEmpty())
                                    {
                                        thisRecord.PrecountTrainingStatus = (int)PrecountTrainingStatus.None;
                                        thisRecord.Log = errorMessage;
                                    }
                                    _Context.SaveChanges();
                                }
                                Utility.WriteLogs(DateTime.UtcNow.ToString() + " Python training response not successful (Type: " + payload.Type.ToString() + ", TypeId: " + payload.TypeId.ToString() + ", PrecountType: " + payload.PrecountType.ToString() + "), hit python script try catch, python response status: " + status + " Error Message: " + errorMessage, "MiscLogs\\", "Default.txt");
                            }
                        }
                        else
                        {
                            Utility.WriteLogs(DateTime.UtcNow.ToString() + " Python training response null (Type: " + payload.Type.ToString() + ", TypeId: " + payload.TypeId.ToString() + ", PrecountType: " + payload.PrecountType.ToString() + ")", "MiscLogs\\", "Default.txt");
                        }
                    }
                });
            }
            catch (Exception e)
            {
                Utility.WriteLogs(DateTime.UtcNow.ToString() + " " + e.GetExceptionDetails(), "MiscLogs\\", "Default.txt");
            }
            return "called";
        }
    }
}
