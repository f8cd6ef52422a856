#!/bin/sh
# Stand-in for the PRISM model checker (found on PATH as prism.bat): hands on to prism.py.
exec python3 "$(dirname "$0")/prism.py" "$@"
