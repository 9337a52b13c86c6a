#!/bin/sh
# Stand-in for the device OS tool /usr/local/bin/mount_share.sh <share> <mount point> <options>,
# which mounts a network share, reading the user name and the password from its standard input.
# It records the call and the user name (not the password) in /tmp/mount_share.sh.calls and mounts
# nothing on this machine.
user=""
read -r user || true
echo "$* user=$user" >> /tmp/mount_share.sh.calls
exit 0
