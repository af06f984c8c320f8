/*
 * Writes the declaring type and name of whichever method calls Line to the trace listeners,
 * through one shared instance.
 */
using System.Diagnostics;

namespace QUATEVIA.API.Joins
{
    internal class Tracer
    {
        public static Tracer Current { get; } = new Tracer();

        /// <summary>
        /// Writes one trace line naming the calling method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Line()
        {
            // Frame 0 is Line itself, so frame 1 is its caller; NoInlining keeps that offset
            // right.
            var method = new StackFrame(1).GetMethod();
            Trace.WriteLine(method.DeclaringType.Name + "." + method.Name);
        }
    }
}
