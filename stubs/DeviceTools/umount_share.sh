#!/bin/sh
# Stand-in for the device OS tool /usr/local/bin/umount_share.sh <mount point>, which unmounts a
# network share. It records the call in /tmp/umount_share.sh.calls and unmounts nothing here.
echo "$*" >> /tmp/umount_share.sh.calls
exit 0
