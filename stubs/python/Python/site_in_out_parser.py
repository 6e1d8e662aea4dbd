# Stand-in for the site in/out data parser that DataParserService runs (the script is not in the repository).
# Reads a raw counting file (a header, then "BranchId,AreaId,DateTime,In,Out" lines, one per count), sums the counts
# into five-minute buckets of each branch and area, and writes the parsed file (a header, then
# "BranchId,AreaId,ValueDateTime,FC01,FC02" lines in time order), a progress file {"Progress": 100} and the response
# file {"IsSuccessful": ..., "Message": ...}. A line that cannot be read fails the run, naming its line number.
# Arguments: input file, output (parsed) file, response file, progress file.
import json
import sys
from datetime import datetime


def bucket(text):
    t = datetime.fromisoformat(text.strip().replace("Z", ""))
    return t.replace(minute=t.minute - t.minute % 5, second=0, microsecond=0)


def parse(lines):
    sums = {}
    for number, line in enumerate(lines[1:], start=2):
        if not line.strip():
            continue
        try:
            branch, area, time, count_in, count_out = [v.strip() for v in line.split(",")]
            key = (int(branch), int(area), bucket(time))
            total = sums.setdefault(key, [0, 0])
            total[0] += int(count_in)
            total[1] += int(count_out)
        except ValueError:
            raise ValueError("Line %d cannot be read: %s" % (number, line.strip()))
    return sorted(sums.items(), key=lambda item: (item[0][2], item[0][0], item[0][1]))


def main(input_file, output_file, response_file, progress_file):
    try:
        with open(input_file) as f:
            rows = parse(f.read().splitlines())
        with open(output_file, "w") as f:
            f.write("BranchId,AreaId,ValueDateTime,FC01,FC02\n")
            for (branch, area, time), (count_in, count_out) in rows:
                f.write("%d,%d,%s,%d,%d\n" % (branch, area, time.strftime("%Y-%m-%dT%H:%M:%SZ"), count_in, count_out))
        response = {"IsSuccessful": True, "Message": "%d buckets parsed" % len(rows)}
    except Exception as error:
        response = {"IsSuccessful": False, "Message": str(error)}
    with open(progress_file, "w") as f:
        json.dump({"Progress": 100}, f)
    with open(response_file, "w") as f:
        json.dump(response, f)


if __name__ == "__main__":
    main(*sys.argv[1:5])
