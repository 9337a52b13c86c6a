#!/bin/sh
# Stands in for the QUALETRO device process, whose start the device web service host
# (QUALETRO.Device.WebServiceHost.exe, 023) waits for: it writes its pid, without a newline, in
# /tmp/Device_pid, then, once "initialized" (after the seconds given as first argument, 0 by
# default), the ready file /tmp/DeviceRemotingReady.<pid>. It then runs until SIGTERM (or SIGINT),
# and removes both files on the way out, as a reboot clears /tmp on the device.
pid=$$
trap 'rm -f /tmp/Device_pid "/tmp/DeviceRemotingReady.$pid"; exit 0' TERM INT
printf '%s' "$pid" > /tmp/Device_pid
sleep "${1:-0}"
: > "/tmp/DeviceRemotingReady.$pid"
while :; do
	sleep 1 &
	wait $!
done
