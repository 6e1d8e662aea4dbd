# Stand-in for the post-count (PL count) script that ProcessManagerService.PythonProcessingForLiveOccupancy runs
# (post_count.py is not in the repository). Reads the minute occupancy the program writes
# ([{"Timestamp": s, "Occupancy": n}]), writes the post-counted occupancy in the same form, and a response file
# {"IsSuccessful": true}. Post-counting: the drift left at the last minute (a day should end empty) is taken back
# evenly over the minutes, and no minute goes below 0.
# Arguments: input file, output (data) file, response file.
import json
import sys


def post_count(rows):
    rows = sorted(rows, key=lambda r: r["Timestamp"])
    if not rows:
        return []
    drift = rows[-1]["Occupancy"]
    n = len(rows)
    result = []
    for i, row in enumerate(rows):
        corrected = row["Occupancy"] - drift * (i + 1) / n
        result.append({"Timestamp": row["Timestamp"], "Occupancy": max(0, int(round(corrected)))})
    return result


def main():
    input_file, output_file, response_file = sys.argv[1], sys.argv[2], sys.argv[3]
    try:
        with open(input_file) as f:
            rows = json.load(f)
        with open(output_file, "w") as f:
            json.dump(post_count(rows), f)
        response = {"IsSuccessful": True, "Message": "done"}
    except Exception as e:  # the caller reads the failure from the response file
        response = {"IsSuccessful": False, "Message": str(e)}
    with open(response_file, "w") as f:
        json.dump(response, f)


if __name__ == "__main__":
    main()
