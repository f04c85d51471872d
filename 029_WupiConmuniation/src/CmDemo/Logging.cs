using System;
using System.Collections.Generic;
using System.IO;

namespace CmDemo
{
    public delegate void ProcessOutputTextDelegate(int loglevel, String text);

/// <summary>
/// Class Logging provides basic logging feature.
/// </summary>
public class Logging
{
   /// <summary>
   /// List of log streams. Depending on the log type, the messages are written
   /// to the appropriate stream. 
   /// </summary>
   private StreamWriter MessageWriter;
   private StreamWriter ErrorWriter;
   private StreamWriter DetailedWriter;
   private ProcessOutputTextDelegate Output;
   /// <summary>
   /// logfilesWrittenInThisSession is used to decide when the files have to be cleared.
   /// The first time, we create the log file, the content of a potentient
   /// old file will be deleted.
   /// </summary>
   private static bool logfilesWrittenInThisSession = false;
   public  int TotalErrors = 0;
   private bool writeFiles = true;
   public Logging(bool writeLogFiles)
   {
     writeFiles = writeLogFiles;
     InitLogging();
   }

   /// <summary>
   /// InitLogging opens the log streams. If they are not closed, the outputs
   /// are not flushed.
   /// </summary>
   public void InitLogging()
   {
     if (writeFiles)
     {
       // The flag is static, so only the first instance in a process empties the old logs; later
       // instances and calls to InitLogging after CloseFiles append to the same files. File.Delete
       // does not throw when a file is missing.
       if (! logfilesWrittenInThisSession)
       {
         File.Delete("log_message.log");
         File.Delete("log_error.log");
         File.Delete("log_detailed.log");
         logfilesWrittenInThisSession = true;
       }
       // Relative names resolve against the current working directory.
       MessageWriter = File.AppendText("log_message.log");
       ErrorWriter = File.AppendText("log_error.log");
       DetailedWriter = File.AppendText("log_detailed.log");
     }

   }

   /// <summary>
   /// CloseFiles closes all log streams.
   /// </summary>
   public void CloseFiles()
   {
     if (writeFiles)
     {
       MessageWriter.Close();
       ErrorWriter.Close();
       DetailedWriter.Close();
     }
   }

   /// <summary>
   /// Must be called before any logging while writeFiles is true, because every logging method
   /// calls Output without a null check.
   /// </summary>
   public void ProcessOutput(ProcessOutputTextDelegate processOutput)
   {
     Output = processOutput;
   }

   /// <summary>
   /// message() writes a simple message to the log stream. This messages can
   /// be viewed by an operator.
   /// </summary>
   public void message(String format, params object [] obj)
   {
     if (writeFiles)
     {
       MessageWriter.WriteLine(format, obj);
       // Flushing after each line keeps the files current even if CloseFiles is never reached.
       MessageWriter.Flush();
       DetailedWriter.WriteLine(format, obj);
       DetailedWriter.Flush();
       // Level 0 marks operator messages; detailed and errorDetailed pass level 1.
       Output(0, String.Format(format, obj));
     }
   }

   /// <summary>
   /// error() writes an error message to the log stream.
   /// </summary>
   public void error(String format, params object [] obj)
   {
     if (writeFiles)
     {
       // The prefix becomes part of the format string, so {0} still refers to the first argument.
       ErrorWriter.WriteLine("ERROR: " + format, obj);
       ErrorWriter.Flush();
       DetailedWriter.WriteLine("ERROR: " + format, obj);
       DetailedWriter.Flush();
       Output(0, "ERROR: " + String.Format(format, obj));
     }
     // Counts every error, even when file writing is off, so callers can check failures without
     // log files.
     TotalErrors++;
   }

   /// <summary>
   /// errorDetailed() write an error message to the detailed log stream.
   /// This stream can't be viewed by the operator.
   /// </summary>
   public void errorDetailed(String format, params object [] obj)
   {
     if (writeFiles)
     {
       DetailedWriter.WriteLine("ERROR: " + format, obj);
       DetailedWriter.Flush();
       Output(1, "ERROR: " + String.Format(format, obj));
     }
   }
   /// <summary>
   /// detailed() writes a message to the detailed log stream. The messages in
   /// this stream can't be viewed by the operator.
   /// </summary>
   public void detailed(String format, params object [] obj)
   {
     if (writeFiles)
     {
       DetailedWriter.WriteLine(format, obj);
       DetailedWriter.Flush();
       Output(1, String.Format(format, obj));
     }
   }
}// end of class
}
