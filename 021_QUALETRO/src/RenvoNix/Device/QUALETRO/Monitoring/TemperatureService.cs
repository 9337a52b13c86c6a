/*
 * Supplies the device's thermometer readings by querying the low-level front end on every read of
 * Thermometers. The front end is resolved once from the container in the constructor.
 */
using QUALETRO.Types;
using ServiceStack;
using System.Collections.Generic;
using QUALETRO;
using System;

namespace RenvoNix.Device.QUALETRO.Monitoring
{
    /// <summary>
    /// Implementation of ITemperatureService
    /// </summary>
    public class TemperatureService : ITemperatureService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="container">Container service</param>
        public TemperatureService(Funq.Container container)
        {
            LowLevelFrontEnd = container.Resolve<global::Device.QUALETRO.LowLevelFrontEnd>();
        }
        
        public List<Thermometer> Thermometers
        {
            get
            {
                // Blocks on the asynchronous retrieval with .Result, so each property read waits
                // for a fresh round trip; nothing is cached.
                var (result, thermometers) = LowLevelFrontEnd.RetrieveThermometersAsync().Result;

                if (!result.IsSuccess)
                {
                    // A failed retrieval becomes an exception carrying the result's text, not an
                    // empty list.
                    throw new System.Exception(result.ToString());
                }
                
                return thermometers;
            }
        }

        internal global::Device.QUALETRO.LowLevelFrontEnd LowLevelFrontEnd { get; set; }
    }
}
