#!/bin/sh
# Stand-in for the device OS tool /usr/local/bin/clean_logs.sh delete_all | delete_expired, which
# deletes the device's log files and log packages (all of them, or the expired packages). It records
# the call in /tmp/clean_logs.sh.calls and deletes nothing on this machine.
echo "$*" >> /tmp/clean_logs.sh.calls
case "$1" in
  delete_all|delete_expired) ;;
  *) exit 2 ;;
esac
exit 0
