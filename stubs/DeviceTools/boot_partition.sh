#!/bin/sh
# Stand-in for the device OS tool /usr/local/bin/boot_partition.sh get | set <Normal|FirmwareUpdate>,
# which reads or selects the partition the boot loader starts next. It records the call in
# /tmp/boot_partition.sh.calls and keeps the selection in /tmp/boot_partition.state (Normal until
# set); this machine's boot loader is not touched.
echo "$*" >> /tmp/boot_partition.sh.calls
state=/tmp/boot_partition.state
case "$1" in
  get) if [ -f "$state" ]; then cat "$state"; else echo Normal; fi ;;
  set) [ -n "$2" ] || exit 2; echo "$2" > "$state" ;;
  *) exit 2 ;;
esac
exit 0
