/*
 * Declares a severity scale running from INFO (0) to NONE (4), and a helper whose shared static
 * level starts at NONE.
 */
using System.Windows;

namespace Common
{
    public enum Level
    {
        INFO = 0,
        TRACE = 1,
        DEBUG = 2,
        ERROR = 3,
        NONE = 4
    }

    public class MessageHelper
    {
        public static Level level = Level.NONE;

        public static void ShowMessage(string message)
        {
        }
    }

}
