#!/bin/sh
# Stand-in for the device OS tool /usr/local/bin/compress_logs.sh logs | audits [password], which
# packs the device's log files (or its audit trail) into a package that the device's web server
# offers under /usr/share/apache2/htdocs/files/<type>/, and prints the package's file name. It
# records the call in /tmp/compress_logs.sh.calls (whether a password was given, not the password),
# packs the files of /rw/logs (the audit files, *Audit*, for audits; the others for logs) into a
# tar.gz there, without the password protection, and prints its name.
echo "$1${2:+ password}" >> /tmp/compress_logs.sh.calls
case "$1" in
  logs) select='!' ;;
  audits) select='' ;;
  *) exit 2 ;;
esac
dir=/usr/share/apache2/htdocs/files/$1
mkdir -p "$dir" /rw/logs || exit 1
name="$1-$(date +%Y%m%d-%H%M%S)-$$.tar.gz"
(cd /rw/logs && find . -maxdepth 1 -type f $select -name '*Audit*' -print) | tar -czf "$dir/$name" -C /rw/logs -T - || exit 1
echo "$name"
exit 0
