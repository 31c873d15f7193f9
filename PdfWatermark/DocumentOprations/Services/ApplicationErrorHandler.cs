/*
 * Catches exceptions that nothing else handled, from the WPF dispatcher, from any thread of the
 * AppDomain and from unobserved tasks, and routes each one to a single handler. The handler builds
 * a text report with FormatException, writes it to the log and shows a generic message box. A
 * static flag shared by all three sources makes the handler skip any exception raised while
 * another is still being handled. Initialize must run after Application.Current exists. Each call
 * adds another set of handlers.
 */
using System;
using System.Windows;

    namespace DocumentOprations.Services
    {
        /// <summary>
        /// Global error handler for unhandled exceptions across all threads
        /// </summary>
        public sealed class ApplicationErrorHandler
        {
            /// <summary>
            /// Shared by all three registered handlers. Its writes are the only record of the
            /// exceptions.
            /// </summary>
            private static readonly LogGenerator _logger = new LogGenerator("AppErrorHandler");
            /// <summary>
            /// True only while HandleUnhandledException is running. It is cleared in that method's
            /// finally block.
            /// </summary>
            private static bool _isHandlingError = false;

            /// <summary>
            /// Initialize global exception handlers
            /// </summary>
            public static void Initialize()
            {
                // If Application.Current is null, the first registration throws and the catch logs
                // it. None of the three handlers is attached in that case, because the other two
                // come after it.
                try
                {
                    //   Handle UI thread exceptions (WPF dispatcher)
                    System.Windows.Application.Current.DispatcherUnhandledException += (sender, e) =>
                    {
                        HandleUnhandledException("UI Thread", e.Exception);
                        // Marking the dispatcher exception handled keeps WPF from ending the
                        // application after it is logged.
                        e.Handled = true; // Prevent crash
                    };

                    //   Handle background thread exceptions
                    AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                    {
                        // ExceptionObject is typed as object and need not be an Exception. In that
                        // case `as` yields null, and FormatException reports that null case.
                        var exception = e.ExceptionObject as Exception;
                        // This event has no flag to mark the exception handled, so this handler
                        // only logs and shows the message.
                        HandleUnhandledException("Background Thread", exception);
                    };

                    //   Handle async/task exceptions (TaskScheduler)
                    System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, e) =>
                    {
                        HandleUnhandledException("Task Scheduler", e.Exception);
                        // Marks the task's exception observed so the runtime does not escalate it
                        // further.
                        e.SetObserved(); // Prevent crash
                    };

                    _logger.WriteLog("[INIT] Global exception handlers registered");
                }
                catch (Exception ex)
                {
                    _logger.WriteLog($"[CRITICAL] Failed to initialize error handler: {ex.Message}");
                }
            }

            /// <summary>
            /// Central exception handler - logs all unhandled exceptions
            /// </summary>
            private static void HandleUnhandledException(string context, Exception exception)
            {
                // MessageBox.Show below pumps messages, so another dispatcher exception can arrive
                // on the same thread while the box is open. Such nested exceptions are dropped
                // rather than logged.
                if (_isHandlingError)
                    return; // Prevent recursive logging loops

                _isHandlingError = true;
                try
                {
                    string errorDetails = FormatException(context, exception);

                    // Log to file
                    _logger.WriteLog(errorDetails);

                    // Show user-friendly message
                    try
                    {
                        // This has its own empty catch so that a failure to show the box does not
                        // reach the outer catch. The report has already been logged at that point.
                        MessageBox.Show(
                            "An unexpected error occurred. The application will attempt to continue.\n\nPlease check the log files for details.",
                            "Application Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error
                        );
                    }
                    catch { }
                }
                catch (Exception ex)
                {
                    // Last resort: try to log the handler failure
                    try
                    {
                        // The write is wrapped again because the logger itself may be what failed.
                        _logger.WriteLog($"[CRITICAL] Error in exception handler: {ex.Message}");
                    }
                    catch { }
                }
                finally
                {
                    // Resetting in finally lets the next exception be handled even if logging or
                    // formatting threw.
                    _isHandlingError = false;
                }
            }

            /// <summary>
            /// Format exception for detailed logging
            /// </summary>
            private static string FormatException(string context, Exception exception)
            {
                // For a null exception with context "Background Thread", this returns "[Background
                // Thread] Unhandled null exception", with no time or stack.
                if (exception == null)
                    return $"[{context}] Unhandled null exception";

                // The report covers one level of inner exception: only its message is included,
                // not its type or stack.
                return $"[UNHANDLED] Context: {context}\r\n" +
                       $"Time: {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\r\n" +
                       $"Exception Type: {exception.GetType().FullName}\r\n" +
                       $"Message: {exception.Message}\r\n" +
                       $"StackTrace: {exception.StackTrace}\r\n" +
                       $"Inner Exception: {(exception.InnerException != null ? exception.InnerException.Message : "None")}";
            }
        }
    }
