/*
 * Runs a DialogProcessDelegate with a stored request on a task pool: Start queues Execute, which
 * later calls the delegate on the pool's schedule.
 */
using POSTypes = Galsabex.Payments.VTS.R100.POSTypes;
using Galsabex.Payments.Core;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon.Internal
{
   // Handler for asynchronous DialogProcess calls
   internal class DialogProcessHandler
   {
      private DialogProcessDelegate handler_;
      private object request_ = null;

      private TaskPoolCE taskPool_  = null;

		public DialogProcessHandler ( object request, DialogProcessDelegate handler, TaskPoolCE taskPool )
      {
         this.taskPool_ = taskPool;

         this.request_ = request;
         this.handler_ = handler;
		}

      public void Start ()
      {
         // Without a pool, Start does nothing and the delegate never runs.
         if ( taskPool_ != null )
         {
            taskPool_.ScheduleTask ( new TaskProcessor ( this.Execute ) );
         }
      }

      private void Execute ()
      {
         // A null delegate makes the queued task a no-op.
         if ( this.handler_ != null )
         {
            handler_.Invoke ( this.request_ );
         }
      }
   }
}
