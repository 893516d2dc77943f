/*
 * Exposes three named log4net loggers through static getter-only properties; each logger is
 * fetched once by name into a static field, so callers share the same instances.
 */
using log4net;
using log4net.Appender;
using log4net.Core;

namespace com.selvenex.services.mppa.logger {
    public class Log {
		public static log4net.ILog Socket {
			get { return _socketServerLogger; }
		}

		public static log4net.ILog WebAPI {
			get { return _webAPIServerLogger; }
		}

		public static log4net.ILog FileImport {
			get { return _fileImportLogger; }
		}

		/// <summary>
		/// Unless the log4net configuration defines these names, the loggers inherit the root
		/// logger's settings.
		/// </summary>
		private static readonly log4net.ILog _socketServerLogger = log4net.LogManager.GetLogger("SocketServerLogger");
		private static log4net.ILog _webAPIServerLogger = log4net.LogManager.GetLogger("WebAPIServerLogger");
		private static log4net.ILog _fileImportLogger = log4net.LogManager.GetLogger("FileImportLogger");

	}
}
