#!/bin/sh
# Stand-in for the device OS tool /usr/local/bin/set_time.sh "YYYY-MM-DD hh:mm:ss", which sets the
# device's clock and real time clock. It records the call in /tmp/set_time.sh.calls and does not
# change this machine's clock.
echo "$*" >> /tmp/set_time.sh.calls
exit 0
