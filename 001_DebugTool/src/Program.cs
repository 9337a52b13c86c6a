using System;
using System.Text;
using Garvevik.WebServiceUtils;
using Garvevik.Types;
using Garvevik.Device.Types;
using System.IO;
using ProtoBuf;

namespace DebugTool
{
    class Program
    {
        /// <summary>
        /// Records the device type chosen at the first menu, set right after the matching
        /// InitDeviceType call returns without throwing.
        /// </summary>
        private static DeviceType DeviceType { get; set; }

        /// <summary>
        /// Runs two console menus in turn: first a device-type choice that initializes the remote
        /// connection, then a command loop that keeps dispatching operations until the user enters
        /// 0.
        /// </summary>
        static void Main()
        {
            bool fSelectDevice = true;
            // Repeats until the input parses to 0 or one of the listed device values; any other
            // number or non-numeric text matches no case and the menu is printed again.
            do
            {
                Console.WriteLine("Select device type to initialize:");
                Console.WriteLine(" 0: Quit");
                Console.WriteLine(" {0}: Encoder", (int)DeviceType.Encoder);
                Console.WriteLine(" {0}: Decoder", (int)DeviceType.Decoder);
                var userInput = Console.ReadLine();
                var selection = 0;
                // Trimming first lets input such as " 1 " parse as 1.
                if (Int32.TryParse(userInput.Trim(), out selection))
                {
                    switch (selection)
                    {
                        case 0:
                            fSelectDevice = false;
                            break;

                        // The case labels come from the enum casts, so the menu numbers follow the
                        // enum values; if Encoder and Decoder ever shared a value, the two case
                        // labels would collide and the switch would not compile.
                        case (int)DeviceType.Encoder: // Encoder
                            WebServiceUtils.InitDeviceType(DeviceType.Encoder);
                            DeviceType = DeviceType.Encoder;
                            fSelectDevice = false;
                            break;

                        case (int)DeviceType.Decoder: // Decoder
                            WebServiceUtils.InitDeviceType(DeviceType.Decoder);
                            DeviceType = DeviceType.Decoder;
                            fSelectDevice = false;
                            break;
                    }
                }
            } while (fSelectDevice);

            // Choosing 0 above skips both InitDeviceType calls, yet control still reaches this
            // check; a false result ends the program before the command menu is shown.
            if (!WebServiceUtils.EnsureInitDone())
            {
                Console.WriteLine("Remoting initialization failed.");
                return;
            };

            var command = 0;
            // Loops until 0 is read; non-numeric input comes back as -1, which, like 6, 7 or any
            // other unlisted number, runs no operation and just shows the menu again.
            do
            {
                command = PromptForCommand();
                switch (command)
                {
                    case 1: // Display Info
                        GetInfo();
                        break;
                    case 2: // Display Settings
                        GetSettings();
                        break;
                    case 3: // Start
                        Start();
                        break;
                    case 4: // Stop
                        Stop();
                        break;
                    case 5:
                        DisplaySavedSettings();
                        break;
                    case 0: // quit referenced at while() statement
                        break;
                    case 6:
                        break;
                    case 7:
                        break;
                }
            } while (command != 0);
        }

        /// <summary>
        /// Returns the typed number without any range check, or -1 when the text is not an integer:
        /// "42" gives 42 and "abc" gives -1.
        /// </summary>
        private static int PromptForCommand()
        {
            Console.WriteLine("Select operation: ");
            Console.WriteLine(" 0: Quit");
            Console.WriteLine(" 1: Display Info");
            Console.WriteLine(" 2: Display Settings");
            Console.WriteLine(" 3: Start");
            Console.WriteLine(" 4: Stop");
            Console.WriteLine(" 5: Display saved device configuration");

            var userInput = Console.ReadLine();
            int selection;
            if (Int32.TryParse(userInput.Trim(), out selection))
            {
                return selection;
            }

            return -1;
        }

        private static void GetInfo()
        {
            try
            {
                // Each operation checks initialization again before calling the remote device;
                // when the check returns false, nothing is printed.
                if(WebServiceUtils.EnsureInitDone())
                {
                    var info = WebServiceUtils.RemoteBaseDevice.GetInfoData();
                    Console.WriteLine("Device information:");
                    Console.WriteLine(info.ToString());
                }
            }
            catch(Exception exception)
            {
                // Any exception from the remote call is printed in full and swallowed, so the
                // command loop keeps running.
                Console.WriteLine(exception);
            }
        }

        private static void GetSettings()
        {
            try
            {
                if (WebServiceUtils.EnsureInitDone())
                {
                    var settings = WebServiceUtils.RemoteBaseDevice.GetSettingsData();
                    Console.WriteLine("Device settings: ");
                    Console.WriteLine(settings.ToString());
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        private static void Start()
        {
            try
            {
                // Only reports that the operation is not implemented, and only once initialization
                // is confirmed.
                if (WebServiceUtils.EnsureInitDone())
                {
                    Console.WriteLine("Not implemented.");
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        private static void Stop()
        {
            try
            {
                if (WebServiceUtils.EnsureInitDone())
                {
                    Console.WriteLine("Not implemented.");
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        private static void DisplaySavedSettings()
        {
            var deviceSettings = default(InternalDeviceSettingsData);
            var settingsFileName = string.Empty;

            var decoderSettingsFileName = "/rw/config/Decoder.Settings.bin";
            var encoderSettingsFileName = "/rw/config/Encoder.Settings.bin";

            // The encoder file is checked second, so when both files exist the encoder settings
            // are the ones shown, whatever device type was picked at startup.
            if (File.Exists(decoderSettingsFileName))
            {
                settingsFileName = decoderSettingsFileName;
            }

            if (File.Exists(encoderSettingsFileName))
            {
                settingsFileName = encoderSettingsFileName;
            }

            // An empty name here means neither settings file exists.
            if (!string.IsNullOrWhiteSpace(settingsFileName))
            {
                try
                {
                    using (var cfgFile = File.OpenRead(settingsFileName))
                    {
                        // Reads the file with protobuf-net into InternalDeviceSettingsData and
                        // prints only its PublicSettings part; an unreadable or malformed file
                        // throws into the catch below.
                        deviceSettings = Serializer.Deserialize<InternalDeviceSettingsData>(cfgFile);
                        Console.WriteLine(deviceSettings.PublicSettings.ToString());
                    }
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
            else
            {
                Console.WriteLine("Settings file not found");
            }
        }
    }
}
