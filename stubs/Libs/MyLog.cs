// Stand-in for the maker's logging library MyLog (not to be had): Log4.Log hands each line on to log4net.
using log4net;
using log4net.Config;

namespace MyLog
{
    public class Log4
    {
        public static readonly Log4 Log = new Log4();
        private readonly ILog log;

        private Log4()
        {
            BasicConfigurator.Configure();
            log = LogManager.GetLogger("AsrProvider");
        }

        public void Info(params string[] msg) { log.Info(string.Join(" ", msg)); }
        public void Warn(params string[] msg) { log.Warn(string.Join(" ", msg)); }
        public void Error(params string[] msg) { log.Error(string.Join(" ", msg)); }
    }
}
