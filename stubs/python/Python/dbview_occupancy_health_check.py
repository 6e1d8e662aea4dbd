# Stand-in for dbview_occupancy_health_check.py, which ProcessManagerService.Python3AnalyzeData runs for
# HealthCheck/SiteHealthCheck (the script is not in the repository). It reads the minute occupancy of the level the
# view names (Site*DataView: branches, FfbranchMinuteOccupancyValues; Area*DataView: areas,
# FfareaMinuteOccupancyValues) from the RetailCamControlPanel database of Config.json (through the mariadb client),
# for the local dates and ids given, and writes one {"Type", "TypeId", "MetricCode": "SO01", "Result": [issues]} per
# id and day to --output (the list ReadSiteHealthCheckOutput imports) and {"IsSuccessful": true} to --response.
# Arguments: --input VIEW --output FILE --response FILE [--localdate FROM TO [--branchId ID ...]]
import argparse
import json
import os
import subprocess
import sys

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from health_check_common import analyse  # noqa: E402


def connection():
    config_dir = os.environ.get("RetailCamModulesConfigDir", "")
    with open(os.path.join(config_dir, "Config.json")) as f:
        config = json.load(f)
    for c in config["DatabaseConnectionString"]:
        if c["Name"] == "RetailCamControlPanelDF":
            return c
    raise RuntimeError("RetailCamControlPanelDF not in Config.json")


def query(sql):
    c = connection()
    out = subprocess.run(["mariadb", "-h", c["DataSource"], "-u", c["UserID"], "-p" + c["Password"], c["InitialCatalog"],
                          "-B", "-N", "-e", sql], check=True, capture_output=True, text=True).stdout
    return [line.split("\t") for line in out.splitlines() if line]


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--input", required=True)
    parser.add_argument("--output", required=True)
    parser.add_argument("--response", required=True)
    parser.add_argument("--localdate", nargs="*", default=[])
    parser.add_argument("--branchId", nargs="*", default=[])
    args = parser.parse_args()
    try:
        is_area = args.input.startswith("Area")
        table, column, level = ("FfareaMinuteOccupancyValues", "AreaId", 3) if is_area else ("FfbranchMinuteOccupancyValues", "BranchId", 2)
        where = []
        if len(args.localdate) >= 2:
            start, end = args.localdate[0], args.localdate[1]
            if not all(ch.isdigit() or ch == "-" for ch in start + end):
                raise ValueError("dates must be yyyy-MM-dd")
            where.append(f"ValueDateTime >= '{start}' AND ValueDateTime < DATE_ADD('{end}', INTERVAL 1 DAY)")
        ids = [i for i in args.branchId if i.isdigit()]
        if ids:
            where.append(f"{column} IN ({','.join(ids)})")
        sql = f"SELECT {column}, DATE_FORMAT(ValueDateTime, '%Y-%m-%dT%H:%i:%s'), Occupancy, PreCountOccupancy FROM {table}"
        if where:
            sql += " WHERE " + " AND ".join(where)
        groups = {}
        for type_id, t, occupancy, precount in query(sql):
            groups.setdefault((type_id, t[:10]), []).append(
                {"ValueDateTime": t, "Occupancy": int(occupancy), "PreCountOccupancy": int(precount)})
        output = [{"Type": level, "TypeId": type_id, "MetricCode": "SO01", "Result": analyse(rows)}
                  for (type_id, _), rows in sorted(groups.items())]
        with open(args.output, "w") as f:
            json.dump(output, f)
        response = {"IsSuccessful": True, "Message": "done"}
    except Exception as e:
        response = {"IsSuccessful": False, "Message": str(e)}
    with open(args.response, "w") as f:
        json.dump(response, f)


if __name__ == "__main__":
    main()
