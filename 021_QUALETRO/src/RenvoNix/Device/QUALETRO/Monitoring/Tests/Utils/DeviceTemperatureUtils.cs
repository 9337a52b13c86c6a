/*
 * Builds Funq containers for DeviceTemperature tests, with ITemperatureService faked by
 * NSubstitute to return a chosen thermometer list. Setup pairs the fake with a real
 * BackgroundTaskManager so DeviceTemperature's polling can run. SetupMockTaskManager instead
 * registers a substituted task manager whose calls do nothing. Both register these dependencies
 * before constructing DeviceTemperature with the container.
 */
using QUALETRO.Types;
using RenvoNix.Device.QUALETRO.Monitoring;
using RenvoNix.Utils;
using NSubstitute;
using System;
using System.Collections.Generic;
using System.Threading;

namespace RenvoNix.Device.QUALETRO.Monitoring.Tests.Utils
{
    public class DeviceTemperatureUtils
    {
        public static Funq.Container Setup(List<Thermometer> samples = null, double sampleRate = 1.0)
        {
            var container = new Funq.Container();
            // When no samples are given, a single Sv2Chip thermometer with id 0, an empty name and
            // a reading of 65.0 is used.
            if (samples == null)
            {
                samples = new List<Thermometer>() {
                        new Thermometer() {
                            Id = 0,
                            Name = String.Empty,
                            Type = SubDeviceType.Sv2Chip,
                            Temperature = 65.0
                        }
                    };
            }

            container.Register<IBackgroundTaskManager>(new BackgroundTaskManager());
            
            var temperatureService = Substitute.For<ITemperatureService>();
            temperatureService.Thermometers.Returns(samples);
            container.Register(temperatureService);
            
            // sampleRate is passed straight through; how it paces polling is decided inside
            // DeviceTemperature.
            var deviceTemperature = new DeviceTemperature(container, sampleRate);
            container.Register(deviceTemperature);
            // The wait is a fixed 10 ms pause, not a signal, so a slow first cycle can still
            // finish after Setup returns.
            Thread.Sleep(10); // allow polling threads to completed first cycle
            
            return container;
        }
        
        public static Funq.Container SetupMockTaskManager(List<Thermometer> samples = null, double sampleRate = 1.0)
        {
            var container = new Funq.Container();
            if (samples == null)
            {
                samples = new List<Thermometer>() {
                        new Thermometer() {
                            Id = 0,
                            Name = String.Empty,
                            Type = SubDeviceType.Sv2Chip,
                            Temperature = 65.0
                        }
                    };
            }

            // Calls on this substitute do nothing, so any work DeviceTemperature hands to the task
            // manager is never run.
            var backgroundTaskMgr = Substitute.For<IBackgroundTaskManager>();
            container.Register(backgroundTaskMgr);
            
            var temperatureService = Substitute.For<ITemperatureService>();
            temperatureService.Thermometers.Returns(samples);
            container.Register(temperatureService);
            
            var deviceTemperature = new DeviceTemperature(container, sampleRate);
            container.Register(deviceTemperature);
            Thread.Sleep(10); // allow polling threads to completed first cycle
            
            return container;
        }

        public static void UpdateSamples(Funq.Container container, List<Thermometer> samples)
        {
            var temperatureService = container.Resolve<ITemperatureService>();
            // Replaces the stubbed list; DeviceTemperature sees it only on its next read of
            // Thermometers, which is why the pause follows.
            temperatureService.Thermometers.Returns(samples);
            Thread.Sleep(10); // allow polling threads to completed first cycle
        }
    }
}
