/*
 * Reads the call stack to find a requested frame and formats Trace's entry line, listing the
 * method's parameter types and names and, when the counts agree, the supplied values.
 */
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Logging
{
    class Utilities
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static StackFrame GetStackFrame(int stackframe)
        {
            var st = new StackTrace();
            // Frame 0 is this method; an index that is negative or past the end of the stack
            // yields null rather than throwing.
            return (stackframe < 0 || st.FrameCount <= stackframe) ? null : st.GetFrame(stackframe);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string CreateTraceString(bool enter, int stackframe, params object[] parameters)
        {
            var sf = GetStackFrame(stackframe);
            if (sf == null)
            {
                return "";
            }
            var md = sf.GetMethod();
            var tr = new StringBuilder().Append(enter ? "LogEnter" : "LogExit");

            if(!enter)
            {
                return tr.ToString();
            }

            tr.Append("(");
            if (parameters.Length > 0)
            {
                // Values are paired with parameters by position only when the counts match.
                // Foo(int count, string name) traced with 5 and "a" gives "LogEnter(<Int32>
                // [count] 5,<String> [name] a)", and with no values passed the result is
                // "LogEnter()".
                if (parameters.Length == md.GetParameters().Length)
                {
                    var i = 0;
                    foreach (var prm in md.GetParameters())
                    {
                        tr.AppendFormat("<{0}> [{1}] {2},", prm.ParameterType.Name, prm.Name, parameters[i++]);
                    }
                }
                else
                {
                    foreach (var prm in md.GetParameters())
                    {
                        tr.AppendFormat("<{0}> [{1}],", prm.ParameterType.Name, prm.Name);
                    }
                }

                // ReSharper disable once PossibleNullReferenceException
                tr.Length--;
            }

            tr.Append(")");

            return tr.ToString();
        }
    }
}
