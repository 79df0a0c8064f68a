/*
 * Runs an internal function on a task pool and passes its result to a completion delegate. Start
 * queues Execute, which calls the function with the stored arguments and hands the return value
 * on.
 */
using System.Collections.Specialized;
using POSTypes = Galsabex.Payments.VTS.R100.POSTypes;
using Galsabex.Payments.Core;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon.Internal
{
   // Handler for asynchronous ExecuteFunction calls
   internal class ExecuteFunctionHandler
   {
      private ExecuteCompleteDelegate handler_;
      private InternalFunctionDelegate funcHandler_;
      private NameValueCollection arguments_;

      private TaskPoolCE taskPool_  = null;

      public ExecuteFunctionHandler ( NameValueCollection arguments, ExecuteCompleteDelegate handler, InternalFunctionDelegate funcHandler, TaskPoolCE taskPool )
      {
         this.taskPool_ = taskPool;

         this.arguments_ = arguments;
         this.handler_ = handler;
			this.funcHandler_ = funcHandler;
		}

      public void Start ()
      {
         // Without a pool, nothing is queued and neither delegate runs.
         if ( taskPool_ != null )
         {
            taskPool_.ScheduleTask ( new TaskProcessor ( this.Execute ) );
         }
      }

      private void Execute ()
      {
			// Only the completion delegate is checked; when it is null, the function is not called
			// either.
			if ( this.handler_ != null ) 
			{
				handler_.Invoke ( this.funcHandler_.Invoke( this.arguments_ ) );
			} 
		}
	}
}
