/*
 * Wraps an object in a remoting transparent proxy that writes a Trace line before and after each
 * forwarded call. Each line is prefixed with the seconds elapsed since the proxy was created.
 * Invoke forwards every call by reflection and returns the target's result or exception to the
 * caller through a ReturnMessage. As with any RealProxy, T has to be an interface or a
 * MarshalByRefObject type for the cast to succeed.
 */
using System;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Messaging;
using System.Reflection;
using System.Diagnostics;
using System.Threading;

namespace TalviRen
{
    public class TraceWrapper
    {
        public static T Wrap<T>(T obj)
            where T : class
        {
            return (T)new DynamicProxy<T>(obj).GetTransparentProxy();
        }
    }
    class DynamicProxy<T> : RealProxy
    {
        private readonly T _decorated;

        /// <summary>
        /// Started in the constructor and used only for the timestamp prefix on log lines.
        /// </summary>
        private Stopwatch _runningTime;

        public DynamicProxy(T decorated)
            : base(typeof(T))
        {

                this._decorated = decorated;

                _runningTime = Stopwatch.StartNew();
        }

        private void Log(string msg, params object[] args)
        {
            TimeSpan ts = _runningTime.Elapsed;
            string prefix = ts.TotalSeconds + ": ";
            Trace.WriteLine(prefix + string.Format(msg, args));
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage methodCall = msg as IMethodCallMessage;
            MethodInfo methodInfo = methodCall.MethodBase as MethodInfo;

            Log("Thread {0} calling {1} {2}", Thread.CurrentThread.ManagedThreadId, methodCall.MethodName, StringUtil.ArrayToString(methodCall.Args));

            try
            {
                // The target runs on a copy of the arguments, so ref and out values it sets are
                // logged and handed back as the call's output arguments.
                object[] outArgs = (object[])methodCall.Args.Clone();
                object result = methodInfo.Invoke(_decorated, outArgs);

                if (methodInfo.ReturnType != typeof(void))
                {
                    Log("Thread {0} call to {1} returning value {2}, args {3}", Thread.CurrentThread.ManagedThreadId, methodCall.MethodName, result, StringUtil.ArrayToString(outArgs));
                }
                else
                {
                    Log("Thread {0} call to {1} finished, args {2}", Thread.CurrentThread.ManagedThreadId, methodCall.MethodName, StringUtil.ArrayToString(outArgs));
                }
                
                return new ReturnMessage(result, outArgs, outArgs.Length, methodCall.LogicalCallContext, methodCall);
            }
            catch (Exception ex)
            {
                // Reflection wraps the target's exception, so it is unwrapped to let the caller
                // see the original exception type.
                ex = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Log("Exception executing '{0}': {1}", methodCall.MethodName, ex);
                return new ReturnMessage(ex, methodCall);
            }
        }
    } 
}
