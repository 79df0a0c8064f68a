/*
 * Writes formatted events to one text file per day, name_yyyy-MM-dd.txt in a fixed directory, and
 * picks the file from CurrentTime rather than from the event's own timestamp. When that path
 * changes, the old writer is closed, old files are purged and the new file is opened for
 * appending, with an optional banner written first. CurrentTime is the system clock plus a
 * settable offset, so shifting it moves both file naming and purge ages. A write failure drops the
 * writer and forgets the path, so a later append reopens the file.
 */
#region Using directives

using System;
using System.IO;
using System.Reflection;

#endregion

namespace Galsabex.Payments.Core.Logging
{
   public class FileAppender : AppenderBase
   {
      private string directory_;
      private string name_;
      /// <summary>
      /// The age limit in days for PurgeFiles; the constructors that take no age use 30.
      /// </summary>
      private int maxAge_;
      private string initialMessage_;
      private StreamWriter writer_ = null;
      private SimpleFormatter formatter_ = new SimpleFormatter();
      private string  currentPath_ = "";
      private bool initialMessageLogged_ = false;
      private TimeSpan timeDelta_ = new TimeSpan(0);
      /// <summary>
      /// Resolves the directory to a full path once and creates it if it is absent.
      /// </summary>
      public FileAppender(string directory,string name)
      {
         directory_ = Path.GetFullPath(directory);
         name_ = name;
         maxAge_ = 30;
         initialMessage_ = null;
         if (!Directory.Exists(directory_))
         {
            Directory.CreateDirectory(directory_);
         }
      }
      public FileAppender(string directory,string name,string initialMessage)
      {
         directory_ = Path.GetFullPath(directory);
         name_ = name;
         maxAge_ = 30;
         initialMessage_ = initialMessage;
         if (!Directory.Exists(directory_))
         {
            Directory.CreateDirectory(directory_);
         }
      }
      public FileAppender(string directory,string name,int maxAge)
      {
         directory_ = Path.GetFullPath(directory);
         name_ = name;
         maxAge_ = maxAge;
         initialMessage_ = null;
         if (!Directory.Exists(directory_))
         {
            Directory.CreateDirectory(directory_);
         }
      }

      public FileAppender(string directory,string name,int maxAge,string initialMessage)
      {
         directory_ = Path.GetFullPath(directory);
         name_ = name;
         maxAge_ = maxAge;
         initialMessage_ = initialMessage;
         if (!Directory.Exists(directory_))
         {
            Directory.CreateDirectory(directory_);
         }
      }
      /// <summary>
      /// Best-effort release of an open writer; failures are swallowed because a finalizer has no
      /// caller to report to.
      /// </summary>
      ~FileAppender()
      {
         if (writer_ != null)
         {
            try {writer_.Flush();} catch{}
            try {writer_.Close();} catch{}
         }
      }
      /// <summary>
      /// Returns 0.0 when there is no entry assembly or when the lookup throws.
      /// </summary>
      public static Version EntryAssemblyVersion
      {
         get
         {
            Version version = new Version(0,0);
            try
            {
               Assembly assm = Assembly.GetEntryAssembly();
               if (assm != null)
               {
                  version = assm.GetName().Version;
               }
            }
            catch
            {
            }
            return version;
         }
      }
      public override void Open()
      {
         base.Open();
      }
      public override void Close()
      {
         base.Close();
         if (writer_ != null)
         {
            writer_.Flush();
            writer_.Close();
            writer_ = null;
         }
      }
      public override void Append(Event theEvent)
      {
         InternalAppend(theEvent.TimeStamp,formatter_.Format(theEvent));
      }
      public override void Append(SimpleEvent theEvent)
      {
         InternalAppend(theEvent.TimeStamp,formatter_.Format(theEvent));
      }
      /// <summary>
      /// The timestamp is used only for the banner event; the file path comes from CurrentTime.
      /// </summary>
      private void InternalAppend(DateTime timeStamp,string line)
      {
         string filepath = LogFilePath(CurrentTime);
         try
         {
            if (filepath != currentPath_)
            {
               if (writer_ != null)
               {
                  writer_.Close();
               }
               PurgeFiles(maxAge_);
               writer_ = File.AppendText(filepath);
               currentPath_ = filepath;
               // Resetting the flag makes each newly opened file start with the banner.
               initialMessageLogged_ = false;
            }
            if ((initialMessage_ != null) && (!initialMessageLogged_))
            {
               Event ev = new Event(timeStamp,EventType.Operation,EventLevel.Info,"Galsabex.Payments.Core.Logging.FileAppender",string.Format("<<{0}>>",initialMessage_));
               writer_.WriteLine(formatter_.Format(ev));
               initialMessageLogged_ = true;
            }
            writer_.WriteLine(line);
            // Flushing after every line puts each event into the file at once instead of waiting
            // for the buffer to fill.
            writer_.Flush();
         }
         catch
         {
            // Forgetting the path makes the next append reopen the file and purge again.
            currentPath_ = "";
            if (writer_ != null)
            {
               // Disposing closes the file even when the flush inside it fails again.
               try
               {
                  writer_.Dispose();
               }
               catch
               {
               }
            }
            writer_ = null;
         }
      }
      /// <summary>
      /// Deletes files matching name_*.txt whose 10 characters after the last name_ parse as a date
      /// at least maxAge days before CurrentTime. A negative maxAge deletes every matching file.
      /// Files that fail to parse or to delete are skipped, and a failed directory listing deletes
      /// nothing.
      /// </summary>
      public void PurgeFiles(int maxAge)
      {
         try
         {
            string[] files = Directory.GetFiles(directory_,name_+"_*.txt");
            foreach (string filePath in files)
            {
               try
               {
                  if (filePath.IndexOf(name_) >= 0)
                  {
                     int index = filePath.LastIndexOf(name_+"_")+name_.Length+1;
                     string fileDate = filePath.Substring(index,10);
                     DateTime dt = Convert.ToDateTime(fileDate);
                     TimeSpan age = CurrentTime - dt;
                     // A file dated 30 days before CurrentTime has age.Days of 30, so it is
                     // removed when maxAge is 30.
                     if ((maxAge < 0) || (age.Days >= maxAge))
                     {
                        File.Delete(filePath);
                     }
                  }
               }
               catch (Exception)
               {
                  // ignore exceptions
               }
            }
         }
         catch (Exception)
         {
            // ignore exceptions
         }
      }
      /// <summary>
      /// The setter stores the difference from the system clock, so the shifted clock keeps
      /// running: setting it one hour ahead makes later reads return now plus one hour.
      /// </summary>
      public DateTime CurrentTime
      {
         get         {            return DateTime.Now.Add(timeDelta_);         }
         set         {            timeDelta_ = value - DateTime.Now;         }
      }
      /// <summary>
      /// Uses a backslash separator and the yyyy-MM-dd form that PurgeFiles parses back.
      /// </summary>
      public string LogFilePath(DateTime date)
      {
         return directory_+"\\"+name_+"_"+date.ToString("yyyy-MM-dd")+".txt";
      }
   }
}
