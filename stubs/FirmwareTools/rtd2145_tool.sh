#!/bin/sh
# Stand-in for the RTD2145 display chip vendor ISP tool (a Windows program that talks to the chip).
# It keeps the simulated firmware version (major and sub version, hex) in rtd2145.state beside it.
#   /F1  read: ISPVersion.txt "FWVersion = 0x<major>" and "FWSubVersion = 0x<sub>"
#   /UD  flash firmware.bin beside it (lines FWVersion=<major> FWSubVersion=<sub>); exit code 0
#        and Result.txt "IspResult: 0x0" on success, exit code 1 and "IspResult: 0x1" on failure
cd "$(dirname "$0")" || exit 1
state=rtd2145.state
[ -f "$state" ] || printf 'FWVersion=1\nFWSubVersion=00\n' > "$state"
case "$1" in
  /F1)
    printf 'FWVersion = 0x%s\nFWSubVersion = 0x%s\n' \
      "$(sed -n 's/^FWVersion=//p' "$state")" "$(sed -n 's/^FWSubVersion=//p' "$state")" > ISPVersion.txt
    ;;
  /UD)
    sleep 1
    major=$(sed -n 's/^FWVersion=//p' firmware.bin 2>/dev/null)
    sub=$(sed -n 's/^FWSubVersion=//p' firmware.bin 2>/dev/null)
    if [ -n "$major" ] && [ -n "$sub" ]; then
      printf 'FWVersion=%s\nFWSubVersion=%s\n' "$major" "$sub" > "$state"
      echo "IspResult: 0x0" > Result.txt
      exit 0
    fi
    echo "IspResult: 0x1" > Result.txt
    exit 1
    ;;
  *) echo "unknown argument $1"; exit 2 ;;
esac
