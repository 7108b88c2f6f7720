using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PbCore
{
    /// <summary>
    /// The channel between two starts of the program for one user: a local named pipe. The running
    /// program listens; a second start hands its command-line arguments over (SendData) and ends.
    /// One pipe serves the process; every PbProcessSharer that is listening gets DataReceived (on a
    /// worker thread). Message: an int count, then that many UTF-8 strings (BinaryWriter format).
    /// </summary>
    public class PbProcessSharer
    {
        private const int MAX_ARGUMENTS = 4096;

        private static readonly object s_lock = new object();
        private static readonly List<PbProcessSharer> s_listeners = new List<PbProcessSharer>();
        private static CancellationTokenSource s_cancel;
        private static Task s_listenTask;
        [ThreadStatic]
        private static bool s_isRaising;
        private static Mutex s_instanceMutex;

        public event DataReceivedEventHandler DataReceived;

        /// <summary>
        /// The pipe's name: one per user and session.
        /// </summary>
        public static string ChannelName
        {
            get
            {
                return "Briradex.PbProcessSharer." + Environment.UserName + "." + Process.GetCurrentProcess().SessionId;
            }
        }

        /// <summary>
        /// True when another start of the program is running for this user and session. The first
        /// caller in a process takes the instance mark and keeps it until the process ends.
        /// </summary>
        public static bool IsAnotherInstanceRunning()
        {
            lock (s_lock)
            {
                if (s_instanceMutex != null)
                {
                    return false;
                }
                bool createdNew;
                Mutex mutex = new Mutex(false, ChannelName + ".Instance", out createdNew);
                if (!createdNew)
                {
                    mutex.Dispose();
                    return true;
                }
                s_instanceMutex = mutex;
                return false;
            }
        }

        /// <summary>
        /// Hands the arguments to the listening program. False when none answered in time.
        /// </summary>
        public static bool SendData(IList<string> arguments, int timeoutMilliseconds)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", ChannelName, PipeDirection.Out))
                {
                    client.Connect(timeoutMilliseconds);
                    using (BinaryWriter writer = new BinaryWriter(client, Encoding.UTF8))
                    {
                        writer.Write(arguments.Count);
                        foreach (string argument in arguments)
                        {
                            writer.Write(argument ?? string.Empty);
                        }
                        writer.Flush();
                    }
                }
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void StartListening()
        {
            lock (s_lock)
            {
                if (s_listeners.Contains(this))
                {
                    return;
                }
                s_listeners.Add(this);
                if (s_cancel == null)
                {
                    s_cancel = new CancellationTokenSource();
                    CancellationToken token = s_cancel.Token;
                    s_listenTask = Task.Run(() => Listen(token));
                }
            }
        }

        /// <summary>
        /// When the last listener stops, the pipe is closed before this returns (unless called
        /// from a DataReceived handler, which runs on the listening thread).
        /// </summary>
        public void StopListening()
        {
            Task listenTask = null;
            lock (s_lock)
            {
                s_listeners.Remove(this);
                if (s_listeners.Count == 0 && s_cancel != null)
                {
                    s_cancel.Cancel();
                    s_cancel = null;
                    listenTask = s_listenTask;
                    s_listenTask = null;
                }
            }
            if (listenTask != null && !s_isRaising)
            {
                listenTask.Wait(2000);
            }
        }

        private static async Task Listen(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                string[] arguments = null;
                try
                {
                    using (NamedPipeServerStream server = new NamedPipeServerStream(ChannelName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        await server.WaitForConnectionAsync(token).ConfigureAwait(false);
                        arguments = Read(server);
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (IOException)
                {
                    // A sender that broke off, or the pipe is still held (by a listener just stopped
                    // or by another process): wait a little and listen again.
                    await Task.Delay(500, token).ContinueWith(t => { }).ConfigureAwait(false);
                    continue;
                }
                if (arguments != null)
                {
                    Raise(arguments);
                }
            }
        }

        private static string[] Read(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8))
            {
                int count = reader.ReadInt32();
                if (count < 0 || count > MAX_ARGUMENTS)
                {
                    return null;
                }
                string[] arguments = new string[count];
                for (int i = 0; i < count; i++)
                {
                    arguments[i] = reader.ReadString();
                }
                return arguments;
            }
        }

        private static void Raise(string[] arguments)
        {
            PbProcessSharer[] listeners;
            lock (s_lock)
            {
                listeners = s_listeners.ToArray();
            }
            s_isRaising = true;
            try
            {
                foreach (PbProcessSharer listener in listeners)
                {
                    DataReceivedEventHandler handler = listener.DataReceived;
                    if (handler != null)
                    {
                        handler(listener, new DataReceivedEventArgs(arguments));
                    }
                }
            }
            finally
            {
                s_isRaising = false;
            }
        }
    }
}
