using System;
using System.Diagnostics;

namespace Helpers
{
 /// <summary>
 /// Provides services for tracing application execution.
 /// </summary>
 public static class TraceHelper
 {
  #region Constants


  private const string TIMESTAMP_FORMAT = "[yyyy-MM-dd HH:mm:ss.fff]";


  #endregion


  #region Public Static Properties



  public static LogDetalizationLevels LogDetalizationLevel
  {
   get { return _logDetalizationLevel; }
   set { _logDetalizationLevel = value; }
  }


  #endregion

  #region LogDetalizationLevels Enumeration


  /// <summary>
  /// The declaration order sets the numeric values (Off = 0 up to Verbose = 4). The filter compares
  /// these numbers, so reordering members changes which messages pass.
  /// </summary>
  public enum LogDetalizationLevels
  {
   Off
   , Error
   , Warning
   , Info
   , Verbose
  }


  #endregion


  #region Public Static Methods


  /// <summary>
  /// Writes the value of the <see cref="message"/> to the trace listeners in the System.Diagnostics.Trace.
  /// </summary>
  public static void Write(string message, LogDetalizationLevels messageType)
  {
   // A message passes when its level is at or below the configured one. For example, with the
   // level set to Warning, Error and Warning messages are written but Info is not. A message typed
   // Off passes at every setting.
   if (messageType <= LogDetalizationLevel)
   {
    // The category passed to the trace listeners is the enum member name, such as "Error". The
    // timestamp is local time.
    Trace.Write(GetTimestampString(DateTime.Now) + " " + message, messageType.ToString());
   }
  }

  /// <summary>
  /// Writes the value of the <see cref="message" /> to the trace listeners in the System.Diagnostics.Trace.TraceListeners
  /// collection if a condition is <see cref="true"/>.
  /// </summary>
  public static void WriteIf(bool condition, string message, LogDetalizationLevels messageType)
  {
   if (messageType <= LogDetalizationLevel)
   {
    // The level filter runs first. When it passes, the message text is built even if the condition
    // is false.
    Trace.WriteIf(condition, GetTimestampString(DateTime.Now) + " " + message, messageType.ToString());
   }
  }

  /// <summary>
  /// Writes the value of the <see cref="message"/> followed by a line terminator to the trace listeners in the System.Diagnostics.Trace.
  /// </summary>
  public static void WriteLine(string message, LogDetalizationLevels messageType)
  {
   if (messageType <= LogDetalizationLevel)
   {
    Trace.WriteLine(GetTimestampString(DateTime.Now) + " " + message, messageType.ToString());
   }
  }

  /// <summary>
  /// Writes the value of the <see cref="message" /> followed by a line terminator to the trace listeners in the System.Diagnostics.Trace.
  /// </summary>
  public static void WriteLine(string message, string messageDetails, LogDetalizationLevels messageType)
  {
   if (messageType <= LogDetalizationLevel)
   {
    // Both lines get their own timestamp. Indent and Unindent are paired so that later output
    // keeps the original indent level.
    Trace.WriteLine(GetTimestampString(DateTime.Now) + " " + message, messageType.ToString());
    Trace.Indent();
    Trace.WriteLine(GetTimestampString(DateTime.Now) + " " + messageDetails, messageType.ToString());
    Trace.Unindent();
   }
  }

  /// <summary>
  /// Writes the value of the <see cref="message"/> followed by a line terminator to the trace listeners in the System.Diagnostics.Trace
  /// if the <see cref="condition"/> is true.
  /// </summary>
  public static void WriteLineIf(bool condition, string message, LogDetalizationLevels messageType)
  {
   if (messageType <= LogDetalizationLevel)
   {
    Trace.WriteLineIf(condition, GetTimestampString(DateTime.Now) + " " + message, messageType.ToString());
   }
  }

  /// <summary>
  /// Writes the value of the <see cref="message"/> followed by a line terminator to the trace listeners in the System.Diagnostics.Trace
  /// if the <see cref="condition"/> is true.
  /// </summary>
  public static void WriteLineIf(bool condition, string messageDetails, string message, LogDetalizationLevels messageType)
  {
   if (messageType <= LogDetalizationLevel)
   {
    Trace.WriteLineIf(condition, GetTimestampString(DateTime.Now) + " " + message, messageType.ToString());
    Trace.Indent();
    Trace.WriteLineIf(condition, GetTimestampString(DateTime.Now) + " " + messageDetails, messageType.ToString());
    Trace.Unindent();
   }
  }


  #endregion


  #region Private Static Methods


  /// <summary>
  /// Returns the String representation of the specified <see cref="DateTime"/> structure presented in accordance with <see cref="TIMESTAMP_FORMAT"/>.
  /// </summary>
  private static string GetTimestampString(DateTime dateTime)
  {
   return dateTime.ToString(TIMESTAMP_FORMAT);
  }


  #endregion


  #region Private Static Fields


  /// <summary>
  /// Defaults to the most detailed level, so everything is written until the level is changed. The
  /// setting is static and applies process-wide.
  /// </summary>
  private static LogDetalizationLevels _logDetalizationLevel = LogDetalizationLevels.Verbose;


  #endregion

 }
}
