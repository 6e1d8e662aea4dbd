# Stand-in for occupancy_health_check.py, which ProcessManagerService.PythonAnalyzeData runs for
# DataRetriever/ProcessMetricHealthCheckData (the script is not in the repository). Reads the PythonAnalysisInputVM the
# program writes (TypeId, Type, MetricCode, Data, Configuration.Threshold), writes {"Result": [issues]} (see
# health_check_common.py) and a response file {"IsSuccessful": true}.
# Arguments: input file, output (data) file, response file.
import json
import os
import sys

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from health_check_common import analyse  # noqa: E402


def main():
    input_file, output_file, response_file = sys.argv[1], sys.argv[2], sys.argv[3]
    try:
        with open(input_file) as f:
            request = json.load(f)
        threshold = ((request.get("Configuration") or {}).get("Threshold") or {}).get("Threshold2", 0)
        with open(output_file, "w") as f:
            json.dump({"Result": analyse(request.get("Data") or [], threshold)}, f)
        response = {"IsSuccessful": True, "Message": "done"}
    except Exception as e:
        response = {"IsSuccessful": False, "Message": str(e)}
    with open(response_file, "w") as f:
        json.dump(response, f)


if __name__ == "__main__":
    main()
