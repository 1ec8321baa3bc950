#!/bin/sh
# Stand-in for the GSV2201S controller vendor flash tool (a Windows program that talks to the chip).
# It keeps the simulated firmware version in gsv2201s.state beside it.
#   /F1  read: stdout and Result.txt "FW_VER: <ver>"
#   /UD  flash firmware.bin beside it (line FW_VER=<ver>); Result.txt ends with "Return code 0"
#        on success, "Return code 1" on failure
cd "$(dirname "$0")" || exit 1
state=gsv2201s.state
[ -f "$state" ] || echo "1.0.0" > "$state"
case "$1" in
  /F1)
    echo "FW_VER: $(cat "$state")" | tee Result.txt
    ;;
  /UD)
    echo "GSV2201S ISP start" > Result.txt
    sleep 1
    ver=$(sed -n 's/^FW_VER=//p' firmware.bin 2>/dev/null)
    if [ -n "$ver" ]; then
      echo "$ver" > "$state"
      printf 'programmed %s\nReturn code 0\n' "$ver" >> Result.txt
    else
      printf 'firmware.bin not found\nReturn code 1\n' >> Result.txt
    fi
    ;;
  *) echo "unknown argument $1"; exit 2 ;;
esac
