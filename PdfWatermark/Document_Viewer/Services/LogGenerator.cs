/*
 * Appends timestamped lines to a text log and serializes the writes with a named mutex built from
 * the file-name prefix. Each line joins the time, calling member, managed thread id, caller line
 * number and text with " : ". The first write picks a file name from the prefix plus a timestamp.
 * A new timestamped file is started once the current one grows past the size limit. Every
 * exception is swallowed, so logging never throws to callers.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
namespace Document_Viewer.Services
{
    public class LogGenerator
    {
        private string m_FilePath = "";
        private string m_FileName = "";
        private Mutex m_objMutex = null;
        private string CurrentFilePath = "";
        /// <summary>
        /// 10485760 bytes is 10 × 1024 × 1024.
        /// </summary>
        private int m_MaxFileSize = 10485760; //10.0 MB
        private string m_JobId = "";

        public LogGenerator(string FileNamePrefix)
        {
            m_FileName = FileNamePrefix;
            m_objMutex = new Mutex(false, "MTXF" + FileNamePrefix);
        }

        /// <summary>
        /// This method will Write log
        /// </summary>
        public void WriteLog(string text, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string FunName = "")
        {

            try
            {
                m_objMutex.WaitOne();

                int hilo = Thread.CurrentThread.ManagedThreadId;

                string Data = string.Join(" : ", DateTime.Now.ToString("dd MM yy HH:mm:ss"), FunName, hilo, lineNumber.ToString(), text);


                if (string.IsNullOrEmpty(CurrentFilePath))
                {
                    string FileName = string.Concat(m_FileName, DateTime.Now.ToString("yyyyMMdd_HHmmss"), ".txt");

                    CurrentFilePath = PathHelper.GetLogFilePath(FileName);
                }

                FileInfo fi = new FileInfo(CurrentFilePath);

                if (!File.Exists(CurrentFilePath))
                {
                    File.Create(CurrentFilePath).Close();
                }

                // The size is checked before appending, so the line that triggers rollover goes
                // into the new file, and the old file can end up one line over the limit.
                if (fi.Length > m_MaxFileSize)
                {
                    string FileName = string.Concat(m_FileName, DateTime.Now.ToString("yyyyMMdd_HHmmss"), ".txt");

                    CurrentFilePath = PathHelper.GetLogFilePath(FileName);
                }

                File.AppendAllText(CurrentFilePath, Environment.NewLine + Data);

            }
            catch (Exception) { }
            finally
            {
                try
                {
                    // ReleaseMutex throws if this thread doesn't own the mutex, for example after
                    // WaitOne failed, so that exception is caught here as well.
                    m_objMutex.ReleaseMutex();
                }
                catch (Exception) { }
            }
        }
    }
}
