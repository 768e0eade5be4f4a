#!/usr/bin/env bash
# CUPS for the print spooler stand-in (winspool.c): installs Debian's cupsd and client
# tools, starts cupsd and creates two queues that print to /dev/null, Office_Laser (the
# default) and Label_Printer. A minimal PPD gives each queue its make and model (the
# driver name); lpadmin -o gives its resolution and its bins. Needs root.
set -euo pipefail

if ! command -v cupsd >/dev/null 2>&1 || ! command -v lpadmin >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq cups-daemon cups-client >/dev/null
fi

# file: device URIs are refused unless allowed
grep -q '^FileDevice Yes' /etc/cups/cups-files.conf || echo 'FileDevice Yes' >> /etc/cups/cups-files.conf

if ! lpstat -r 2>/dev/null | grep -q 'is running'; then
  cupsd
  for _ in $(seq 50); do lpstat -r 2>/dev/null | grep -q 'is running' && break; sleep 0.1; done
fi

# queue name, make and model, lpadmin options
add_queue() {
  local ppd
  ppd=$(mktemp --suffix=.ppd)
  cat >"$ppd" <<EOF
*PPD-Adobe: "4.3"
*FormatVersion: "4.3"
*FileVersion: "1.0"
*LanguageVersion: English
*LanguageEncoding: ISOLatin1
*PCFileName: "STANDIN.PPD"
*Manufacturer: "${2%% *}"
*Product: "($2)"
*ModelName: "$2"
*ShortNickName: "$2"
*NickName: "$2"
*PSVersion: "(3010.000) 0"
*LanguageLevel: "3"
*ColorDevice: False
*DefaultColorSpace: Gray
*FileSystem: False
*Throughput: "1"
*TTRasterizer: Type42
*OpenUI *PageSize/Media Size: PickOne
*DefaultPageSize: A4
*PageSize A4/A4: "<</PageSize[595 842]>>setpagedevice"
*CloseUI: *PageSize
*DefaultImageableArea: A4
*ImageableArea A4/A4: "0 0 595 842"
*DefaultPaperDimension: A4
*PaperDimension A4/A4: "595 842"
EOF
  local name=$1
  shift 2
  lpadmin -p "$name" -E -v file:/dev/null -P "$ppd" "$@"
  rm -f "$ppd"
}

add_queue Office_Laser "Acme Laser 600" -o Resolution-default=600dpi -o media-source-default=auto,tray-1,manual
add_queue Label_Printer "Acme Label 300" -o Resolution-default=300x600dpi
lpadmin -d Office_Laser
