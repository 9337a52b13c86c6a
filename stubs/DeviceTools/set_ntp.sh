#!/bin/sh
# Stand-in for the device OS tool /usr/local/bin/set_ntp.sh on <server> | off, which turns the
# device's time synchronization on with a server, or off. It records the call in
# /tmp/set_ntp.sh.calls and does not change this machine.
echo "$*" >> /tmp/set_ntp.sh.calls
exit 0
