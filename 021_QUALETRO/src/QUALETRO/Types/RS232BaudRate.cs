/*
 * Serial line speeds whose values equal bits per second, so a cast yields the rate; zero means not
 * set.
 */
namespace QUALETRO.Types
{
    public enum RS232BaudRate : int
    {
        Uninitialized = 0,
        Baud300 = 300,
        Baud1200 = 1200,
        Baud2400 = 2400,
        Baud4800 = 4800,
        Baud9600 = 9600,
        Baud19200 = 19200,
        Baud38400 = 38400,
        Baud57600 = 57600,
        Baud115200 = 115200
    }
}
