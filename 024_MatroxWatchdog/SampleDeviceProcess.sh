#!/bin/sh
# Sample device process started by the shipped Watchdog.Settings.xml until a device process
# (e.g. Garvevik.Encoder.exe) takes its place. It runs until it is stopped and writes to its
# standard output, which the watchdog reads and drops.
while true
do
    echo "SampleDeviceProcess.sh: running"
    sleep 1
done
