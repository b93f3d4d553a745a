/*
 * Log severity levels use distinct single-bit values, so bitwise combinations stay
 * distinguishable.
 */
namespace TorvoRix
{
    public enum LOG_LEVEL
    {
        DEBUG = 0x01,
        INFO = 0x02,
        WARN = 0x04,
        ERROR = 0x08,
    }
}
