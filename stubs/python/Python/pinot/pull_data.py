# Stand-in for the Pinot puller pinot/pull_data.py (not in the repository), run through TriggerPython.py by
# ProcessManagerService.PythonProcessingFromPinot. No Pinot server runs here: the query goes to the Pinot broker
# stand-in (POST {PinotBrokerUrl}query/sql of Config.json, stubs/hosts), over the table "pinot-site-counting-data".
# Request (argument 2, JSON text): Type, TypeId ("1,2"), MetricCode (FC01, FC02, GPS01, GPS02), StartDateTime,
# EndDateTime. Writes {"IsSuccessful", "Data": [{"Type", "TypeId", "ValueDateTime", "ControllerSerial", <MetricCode>,
# and ValueIn / ValueOut / Lat / Long}]} to the output file (argument 1).
import json
import os
import sys
import urllib.request

COLUMNS = {"FC01": "ValueIn", "FC02": "ValueOut", "GPS01": "Lat", "GPS02": "Long"}


def broker_url():
    config_dir = os.environ.get("RetailCamModulesConfigDir", "")
    with open(os.path.join(config_dir, "Config.json")) as f:
        url = json.load(f).get("PinotBrokerUrl", "")
    return url if url.endswith("/") else url + "/"


def literal(text):
    return "'" + str(text).replace("'", "''") + "'"


def main():
    output_file = sys.argv[1]
    request = json.loads(sys.argv[2])
    if isinstance(request, str):
        request = json.loads(request)
    try:
        metric = request["MetricCode"]
        if metric not in COLUMNS:
            raise ValueError("unknown metric " + metric)
        ids = [i for i in str(request.get("TypeId", "")).split(",") if i]
        sql = (f"SELECT Type, TypeId, ValueDateTime, ControllerSerial, {metric} FROM \"pinot-site-counting-data\" "
               f"WHERE Type = {int(request['Type'])} AND TypeId IN ({','.join(literal(i) for i in ids) or literal('')}) "
               f"AND ValueDateTime >= {literal(request['StartDateTime'])} AND ValueDateTime < {literal(request['EndDateTime'])} "
               f"ORDER BY ValueDateTime")
        req = urllib.request.Request(broker_url() + "query/sql", data=json.dumps({"sql": sql}).encode(),
                                     headers={"Content-Type": "application/json"})
        with urllib.request.urlopen(req, timeout=30) as r:
            table = json.load(r)["resultTable"]
        names = table["dataSchema"]["columnNames"]
        data = []
        for row in table["rows"]:
            item = dict(zip(names, row))
            item[COLUMNS[metric]] = item[metric]
            data.append(item)
        result = {"IsSuccessful": True, "Data": data}
    except Exception as e:
        result = {"IsSuccessful": False, "ErrorMessage": str(e), "Data": []}
    with open(output_file, "w") as f:
        json.dump(result, f)


if __name__ == "__main__":
    main()
