#!/bin/sh
# Stand-in for the device OS tool /usr/local/bin/configdebug.sh <options>, which sets the device's
# debug options. It records the call in /tmp/configdebug.sh.calls and changes nothing here.
echo "$*" >> /tmp/configdebug.sh.calls
exit 0
