// Logs the start and end (with the time taken) of a block: "using (new LogFuncHelper()) { ... }"
// names the calling method; LogNormal writes a line tagged with the same name.
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace PbCore
{
    public sealed class LogFuncHelper : IDisposable
    {
        private readonly string m_name;
        private readonly Stopwatch m_watch = Stopwatch.StartNew();
        private bool m_disposed;

        public LogFuncHelper([CallerMemberName] string name = "")
        {
            m_name = name;
            SimpleLog.LogNormal(m_name + " begin");
        }

        public void LogNormal(string message)
        {
            SimpleLog.LogNormal(m_name + ": " + message);
        }

        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                SimpleLog.LogNormal(m_name + " end (" + m_watch.ElapsedMilliseconds + " ms)");
            }
        }
    }
}
