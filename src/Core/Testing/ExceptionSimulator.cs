/*
 * Test hook whose Simulate call throws a configured exception, either for a fixed number of calls
 * or at random with a set probability. Enable and Disable change the mode under the same lock that
 * Simulate takes, so concurrent callers see a consistent countdown. Once random mode is on, it
 * takes precedence over any count until Disable clears both.
 */
using System;

namespace Galsabex.Payments.Core.Testing
{
   public class ExceptionSimulator
   {
      private Exception exception_     = new ApplicationException ( "Simulated Exception" );
      private Random randomiser_       = new Random ();
      private bool random_             = false;
      private double exceptionChance_  = 0.0;
      private int exceptionCount_      = 0;

      private object lockObject_       = new Object();

      public ExceptionSimulator()
      : this ( new ApplicationException ( "Simulated Exception" ) )
      {}

      public ExceptionSimulator ( Exception exception )
      {
         this.exception_ = exception;
      }

      public void Enable ( int exceptionCount )
      {
         lock ( lockObject_ )
         {
            this.exceptionCount_ = exceptionCount;
         }
      }

      public void Enable ( double exceptionChance )
      {
         lock ( lockObject_ )
         {
            this.random_ = true;
            this.exceptionChance_ = exceptionChance;
         }
      }

      public void Disable ()
      {
         lock ( lockObject_ )
         {
            this.random_ = false;
            this.exceptionCount_ = 0;
         }
      }

      public Exception ThrownException
      {
         get { return this.exception_; }
         set { this.exception_ = value; }
      }

      public void Simulate ()
      {
         lock ( lockObject_ )
         {
            if ( this.random_ )
            {
               // NextDouble lies in [0,1), so a chance of 0.25 throws on about a quarter of calls,
               // 0 never throws and 1 always does.
               if ( randomiser_.NextDouble () < exceptionChance_ )
               {
                  throw this.exception_;
               }
            }
            else
            {
               if ( exceptionCount_ > 0 )
               {
                  // A count of 3 throws on the next three calls and then stays silent.
                  exceptionCount_--;

                  if ( exceptionCount_ >= 0 )
                  {
                     throw this.exception_;
                  }
               }
            }
         }
      }
   }
}
