#!/bin/sh
# Stand-in for the device OS tool /usr/local/bin/set_timezone.sh <zone>, which sets the device's
# time zone. It records the call in /tmp/set_timezone.sh.calls and does not change this machine.
echo "$*" >> /tmp/set_timezone.sh.calls
exit 0
