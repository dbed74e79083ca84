using System;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Tumbleweed
{
    /// <summary>
    /// Ведение логов в NLog
    /// </summary>
    static class Log
    {
        /// <summary>
        /// This is a private factory, separate from NLog's global LogManager, so this configuration
        /// affects only loggers made here.
        /// </summary>
        private static readonly LogFactory LogFactory = new LogFactory();
        /// <summary>
        /// Field initializers run before the static constructor body. Messages logged before the
        /// configuration is assigned are not written.
        /// </summary>
        public static readonly Logger Logger = LogFactory.GetLogger("TumbleweedLib");

        static Log()
        {
            LoggingConfiguration config = new LoggingConfiguration();

            //Определяем путь к общим документам и используем его для записи логов
            string logPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

            //Анонимная функция для обработки исключений
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                Logger.Error(args.ExceptionObject);
            };

            //Определяем файл для логирования
            FileTarget logFile = new FileTarget("logfile")
            {
                FileName = logPath + @"\TumbleweedLogs\Tumbleweed.log",
                CreateDirs = true,
                Encoding = System.Text.Encoding.UTF8, 
                WriteBom = true,
                ArchiveFileName = logPath + @"\TumbleweedLogs\Tumbleweed_{###}.log",
                ArchiveNumbering = ArchiveNumberingMode.Rolling,
                MaxArchiveFiles = 10,
                ArchiveAboveSize = 1048576 //В байтах, равно 1 Мб 
            };

            //Добавляем файл в стратегию логирования
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, logFile);

            LogFactory.Configuration = config;

            //Записываем в лог строку о запуске программы
            Logger.Info($"Application started");

            //Записываем в лог аргументы командной строки, с которыми запущена программа
            Logger.Info($"Command line: {Environment.CommandLine}");
        }
    }
}
