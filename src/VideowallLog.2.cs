/*
 * Holds one shared videowall logger, obtained once in the static constructor with the name
 * "Videowall".
 */
using Gardalor;

public class VideowallLog
{
    public static readonly IMcLogger Log;

    static VideowallLog()
    {
        Log = Logger2._FmtE7JGd2anpiP6gkvLlfaLDymw("Videowall");
    }
}
