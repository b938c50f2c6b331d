#!/bin/sh
# Stand-in for the external CFU update program: checks that its cfg, offer and cfu files exist and
# prints what it was handed. Usage: cfu-update.sh CFG OFFER CFU [forceReset] [forceIgnoreVersion]
for file in "$1" "$2" "$3"; do
    [ -f "$file" ] || { echo "cfu-update: missing file: $file"; exit 1; }
done
echo "cfu-update: cfg $1"
echo "cfu-update: offer $2 ($(wc -c < "$2") bytes)"
echo "cfu-update: payload $3 ($(wc -c < "$3") bytes)"
shift 3
echo "cfu-update: flags: $*"
