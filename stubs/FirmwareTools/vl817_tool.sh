#!/bin/sh
# Stand-in for the VL817 USB hub vendor flash tool (a Windows program that talks to the hub chip).
# It keeps the simulated hub firmware versions in vl817.state beside it.
#   /F1, /F2  read hub 1 / hub 2: Result.txt "Return_Value = 0x0001<ver>", stdout "FW Ver: <ver>"
#   /UD       flash firmware.bin beside it (lines F1=<ver> F2=<ver>), then Result.txt
#             "Return_Value = 0x00000001" on success or "Return_Value = 0x00000000" on failure,
#             written in two stages: the label first, its value half a second later
cd "$(dirname "$0")" || exit 1
state=vl817.state
[ -f "$state" ] || printf 'F1=0100\nF2=0100\n' > "$state"
result() { printf 'Return_Value = %s\n' "$1" > Result.tmp && mv Result.tmp Result.txt; }
staged() { printf 'Return_Value' > Result.txt; sleep 0.5; printf ' = %s\n' "$1" >> Result.txt; }
case "$1" in
  /F1|/F2)
    key=${1#/}
    ver=$(sed -n "s/^$key=//p" "$state")
    result "0x0001$ver"
    echo "FW Ver: $ver"
    ;;
  /UD)
    sleep 1
    f1=$(sed -n 's/^F1=//p' firmware.bin 2>/dev/null)
    f2=$(sed -n 's/^F2=//p' firmware.bin 2>/dev/null)
    if [ -n "$f1" ] && [ -n "$f2" ]; then
      printf 'F1=%s\nF2=%s\n' "$f1" "$f2" > "$state"
      echo "flashed $f1/$f2" > debug.log
      staged 0x00000001
    else
      echo "no firmware.bin" > debug.log
      staged 0x00000000
    fi
    ;;
  *) echo "unknown argument $1"; exit 2 ;;
esac
