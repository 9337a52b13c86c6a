/*
 * Forwards front-panel button presses from the resolved LowLevelFrontEnd to ButtonEvent
 * subscribers as ButtonId values, ignoring releases. The constructor subscribes to
 * ButtonStateChanged and adds the proxy to the front end's pre-dispose list; Dispose removes both.
 */
using Funq;
using RenvoNix.Device.OSD;
using Device.QUALETRO;
using System;

namespace RenvoNix.Device.QUALETRO
{
    public class SV2DeviceOSDButtonProxy : IButtonProvider, IDisposable
    {
        private readonly LowLevelFrontEnd lowLevelFrontEnd;
        private bool disposedValue;

        public event Action<ButtonId> ButtonEvent;

        public SV2DeviceOSDButtonProxy(Container container)
        {
            container.TryResolve<IDeviceContext>();
            lowLevelFrontEnd = container.TryResolve<LowLevelFrontEnd>();
            // Funq's TryResolve yields null when no front end is registered, so the proxy then
            // never raises ButtonEvent.
            if(lowLevelFrontEnd != null)
            {
                lowLevelFrontEnd.AddPreDisposeItem(this);
                lowLevelFrontEnd.ButtonStateChanged += ProxyButtonEvents;
            }
        }

        ~SV2DeviceOSDButtonProxy()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!disposedValue)
            {
                // From the finalizer (disposing false) the front end is left alone; only an
                // explicit Dispose unhooks the handler and the pre-dispose entry.
                if (disposing)
                {
                    if(lowLevelFrontEnd != null)
                    {
                        lowLevelFrontEnd.ButtonStateChanged -= ProxyButtonEvents;
                        lowLevelFrontEnd.RemovePreDisposeItem(this);
                    }
                }

                disposedValue = true;
            }
        }

        private void ProxyButtonEvents(object sender, ButtonStateChangedEventArgs eventData)
        {
            if(!eventData.IsPressed)
            {
                return;
            }

            // A hardware ID other than Button0 to Button3 keeps this default and is reported as
            // Menu.
            var buttonId = ButtonId.Menu;
            switch(eventData.ButtonID)
            {
                case global::QUALETRO.Types.InterfaceHardwareID.Button0:
                    buttonId = ButtonId.Menu;
                    break;
                case global::QUALETRO.Types.InterfaceHardwareID.Button1:
                    buttonId = ButtonId.Enter; 
                    break;
                case global::QUALETRO.Types.InterfaceHardwareID.Button2:
                    buttonId = ButtonId.Up;
                    break;
                case global::QUALETRO.Types.InterfaceHardwareID.Button3:
                    buttonId = ButtonId.Down;
                    break;
            }

            // Nothing is raised when no one has subscribed.
            this.ButtonEvent?.Invoke(buttonId);
        }
    }
}
