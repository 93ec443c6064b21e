using System;
using System.IO;
using System.Reflection;

namespace CustomLogger
{
    public enum LoggerType
    {
        /// <summary>
        /// Every entry goes into AssemblyName.log, and errors go into AssemblyName.error.log as well.
        /// </summary>
        TWO_FILES,
    }

    public interface ILogger
    {
        void Error(Exception e);
    }

    public class MyLogFactory
    {
        private static readonly MyLogFactory m_twoFiles = new MyLogFactory();

        /// <summary>
        /// TWO_FILES is the only type, so its factory is the one instance.
        /// </summary>
        public static MyLogFactory GetInstance(LoggerType type)
        {
            return m_twoFiles;
        }

        public ILogger GetLogger(Assembly assembly, Type type)
        {
            return new TwoFilesLogger(assembly, type);
        }
    }

    /// <summary>
    /// Appends to two files in the program's own folder, named after the logging assembly.
    /// </summary>
    internal class TwoFilesLogger : ILogger
    {
        private static readonly object m_lock = new object();
        private readonly string m_allPath;
        private readonly string m_errorPath;
        private readonly Type m_type;

        public TwoFilesLogger(Assembly assembly, Type type)
        {
            string name = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assembly.GetName().Name);
            m_allPath = name + ".log";
            m_errorPath = name + ".error.log";
            m_type = type;
        }

        public void Error(Exception e)
        {
            string entry = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} ERROR {1}: {2}{3}", DateTime.Now, m_type.FullName, e, Environment.NewLine);
            lock (m_lock)
            {
                File.AppendAllText(m_allPath, entry);
                File.AppendAllText(m_errorPath, entry);
            }
        }
    }
}
