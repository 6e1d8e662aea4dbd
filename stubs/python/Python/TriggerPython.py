# Stand-in for TriggerPython.py, which ProcessManagerService runs to start another script (not in the repository):
# runs the target script as the main program with the remaining arguments (output file, request JSON).
# Arguments: target script, then the target's own arguments.
import runpy
import sys

if __name__ == "__main__":
    target = sys.argv[1]
    sys.argv = [target] + sys.argv[2:]
    runpy.run_path(target, run_name="__main__")
