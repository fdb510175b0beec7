/*
 * Holds one TraceSource named after the assembly. Do invokes the callback unless its switch is
 * Off, and calls to Do drop out of builds lacking TRACE.
 */
using System;
using System.Diagnostics;
using System.Reflection;




namespace System.Diagnostics {
    internal static class TraceHelper {



        public static readonly TraceSource Tracer = new TraceSource(Assembly.GetExecutingAssembly().GetName().Name);



        [Conditional("TRACE")]

        public static void Do(Action<TraceSource> tracer) {

            if (Tracer.Switch.Level != SourceLevels.Off) {

                tracer(Tracer);

            }

        }



    }



}
