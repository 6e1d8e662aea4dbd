# Shared by the health-check stand-ins (occupancy_health_check.py, dbview_occupancy_health_check.py): finds the
# occupancy issues of one branch or area over minute values [{"ValueDateTime", "Occupancy", "PreCountOccupancy"}].
# AnalyzeType values are those of the program's enum AnalyzeType: 3 SpaceOccupancyFold (occupancy above the second
# threshold; Score = highest occupancy / threshold), 4 Discrepancy (the day does not end empty; Score = the occupancy
# left at the last minute, signed).
from datetime import datetime


def parse_time(text):
    return datetime.fromisoformat(str(text).replace("Z", "").split(".")[0])


def fmt(t):
    return t.strftime("%Y-%m-%dT%H:%M:%S")


def analyse(rows, threshold2=0):
    rows = sorted(rows, key=lambda r: parse_time(r["ValueDateTime"]))
    result = []
    if not rows:
        return result
    if threshold2 and threshold2 > 0:
        start = None
        peak = 0
        last = None
        for row in rows:
            t = parse_time(row["ValueDateTime"])
            if row["Occupancy"] > threshold2:
                if start is None:
                    start, peak = t, 0
                peak = max(peak, row["Occupancy"])
            elif start is not None:
                result.append({"StartDateTime": fmt(start), "EndDateTime": fmt(t), "AnalyzeType": 3,
                               "Score": round(peak / threshold2, 4)})
                start = None
            last = t
        if start is not None:
            result.append({"StartDateTime": fmt(start), "EndDateTime": None, "AnalyzeType": 3,
                           "Score": round(peak / threshold2, 4)})
    left = rows[-1]["Occupancy"]
    if left != 0:
        result.append({"StartDateTime": fmt(parse_time(rows[-1]["ValueDateTime"])), "EndDateTime": None,
                       "AnalyzeType": 4, "Score": float(left)})
    return result
