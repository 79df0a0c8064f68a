/*
 * A FileAppender whose Open does nothing, so no base Open runs; the log file is still created by
 * the base class on the first Append.
 */
#region Using directives


#endregion

namespace Galsabex.Payments.Core.Logging
{
   internal class CustomFileAppender : FileAppender
   {
      public CustomFileAppender(string directory,string name)
         : base(directory,name) 
      {
      } 

      public CustomFileAppender(string directory,string name,string initialMessage)
         : base(directory,name,initialMessage) 
      {
      } 
      public override void Open() // We want to control the timing
      {
      }
   }
}
