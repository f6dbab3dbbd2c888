/*
 * Create reads T's ComProgId and looks the class up first by COM registration, then by scanning
 * managed assemblies for the same ProgId. It instantiates the class and wraps it in a
 * LateBoundProxy whose transparent proxy is typed as T. Each call on that proxy arrives in Invoke,
 * which sends event add/remove calls to HookEvent, calls on a COM object to InvokeCom and calls on
 * a managed object to InvokeManaged. Exceptions from any of these travel back to the caller inside
 * a ReturnMessage. Each proxy owns one target and caches one advised sink per events interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace TalviRen.SafeComWrapper
{
    /// <summary>
    /// Late-bound factory for the COM class named by T's [ComProgId]. The object comes back as a
    /// proxy implementing T that forwards each call by name, so the object need not implement T.
    /// Where the platform has no COM, the loaded class that carries the same
    /// System.Runtime.InteropServices.ProgIdAttribute is created instead.
    /// </summary>
    public static class ComClass<T> where T : class
    {
        /// <summary>
        /// Every call creates a new object and a new proxy; nothing is cached between calls.
        /// </summary>
        public static T Create()
        {
            var progIdAttribute = (ComProgIdAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ComProgIdAttribute));
            if (progIdAttribute == null)
            {
                throw new ArgumentException(typeof(T).Name + " has no ComProgId attribute");
            }

            Type type = null;
            try
            {
                // For a ProgID that is not registered this returns null rather than throwing,
                // which sends the search on to the loaded assemblies.
                type = Type.GetTypeFromProgID(progIdAttribute.ProgId);
            }
            catch (NotImplementedException)
            {
                // No COM on this platform.
            }
            if (type == null)
            {
                type = ComClassFinder.FindByProgId(progIdAttribute.ProgId);
            }
            if (type == null)
            {
                throw new COMException("No class is registered or loaded for ProgID " + progIdAttribute.ProgId);
            }

            // The class needs a public parameterless constructor. For a COM type this creates the
            // COM object and its runtime wrapper.
            object target = Activator.CreateInstance(type);
            // The cast succeeds because the RealProxy was built for typeof(T), and its transparent
            // proxy answers as that interface.
            return (T)new LateBoundProxy(typeof(T), target).GetTransparentProxy();
        }
    }

    static class ComClassFinder
    {
        /// <summary>
        /// Looks through the loaded assemblies, then the assemblies beside the program, for a
        /// class whose ProgIdAttribute matches.
        /// </summary>
        public static Type FindByProgId(string progId)
        {
            // Loaded assemblies are searched first, so a match there loads nothing new.
            var type = FindIn(AppDomain.CurrentDomain.GetAssemblies(), progId);
            if (type != null)
            {
                return type;
            }

            // Builds the full paths of the assemblies already loaded, so that the directory scan
            // below does not load any of them a second time. Dynamic assemblies and those with no
            // location are left out.
            var loadedPaths = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.Location != "").Select(a => Path.GetFullPath(new Uri(a.CodeBase).LocalPath)));
            var candidates = new List<Assembly>();
            // Only *.dll files directly in the program's base directory are tried, not subfolders.
            // Each loadable one stays loaded in the domain even when it holds no match.
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                if (loadedPaths.Contains(Path.GetFullPath(file)))
                {
                    continue;
                }
                try
                {
                    candidates.Add(Assembly.LoadFrom(file));
                }
                catch (Exception)
                {
                    // Not a loadable assembly.
                }
            }
            // The second search covers only the newly loaded files.
            return FindIn(candidates, progId);
        }

        /// <summary>
        /// Returns the first non-abstract type with a matching ProgIdAttribute, in assembly and
        /// type order, so with duplicates the earliest wins. The ProgId comparison is exact and
        /// case-sensitive.
        /// </summary>
        private static Type FindIn(IEnumerable<Assembly> assemblies, string progId)
        {
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException x)
                {
                    // From a partly loadable assembly, the types that did load are kept and the
                    // null slots dropped.
                    types = x.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    var attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                    if (attribute != null && attribute.Value == progId && !type.IsAbstract)
                    {
                        return type;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Forwards every call on the interface to the target by member name: through IDispatch for a
    /// COM object, by reflection otherwise. Events of a [ComEvents] interface on a COM object are
    /// connected through the named sink class.
    /// </summary>
    class LateBoundProxy : RealProxy
    {
        private readonly object _target;
        /// <summary>
        /// Holds one sink per events interface, created on the first event hookup and reused
        /// afterwards.
        /// </summary>
        private readonly Dictionary<Type, object> _sinks = new Dictionary<Type, object>();

        public LateBoundProxy(Type interfaceType, object target)
            : base(interfaceType)
        {
            _target = target;
        }

        public override IMessage Invoke(IMessage msg)
        {
            // Calls through the transparent proxy always arrive as method-call messages.
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            object[] args = call.Args;
            try
            {
                object result;
                // Event accessors are recognised only by their name prefix.
                if (method.Name.StartsWith("add_") || method.Name.StartsWith("remove_"))
                {
                    HookEvent(method, (Delegate)args[0]);
                    result = null;
                }
                else if (Marshal.IsComObject(_target))
                {
                    result = InvokeCom(method, args);
                }
                else
                {
                    result = InvokeManaged(method, args);
                }
                // args goes back as the out-argument list, so ref and out values written by the
                // target reach the caller. The result is converted to the interface's return type
                // first.
                return new ReturnMessage(ConvertResult(result, method.ReturnType), args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException x)
            {
                // Unwrapping the reflection wrapper means the caller sees the target's own
                // exception.
                return new ReturnMessage(x.InnerException, call);
            }
            catch (Exception x)
            {
                return new ReturnMessage(x, call);
            }
        }

        private object InvokeCom(MethodInfo method, object[] args)
        {
            // A parameterless Dispose releases the runtime wrapper instead of being dispatched to
            // the object, so the COM object never receives a Dispose call.
            if (method.Name == "Dispose" && args.Length == 0)
            {
                Marshal.ReleaseComObject(_target);
                return null;
            }
            var flags = BindingFlags.InvokeMethod;
            var name = method.Name;
            // Property accessors become property access by name: get_Status becomes GetProperty
            // "Status", and set_Status becomes SetProperty "Status".
            if (method.IsSpecialName || name.StartsWith("get_"))
            {
                flags = name.StartsWith("get_") ? BindingFlags.GetProperty : BindingFlags.SetProperty;
                name = name.Substring(4);
            }
            // InvokeMember on a COM object's type dispatches by name through IDispatch.
            // By-reference values come back in args.
            return _target.GetType().InvokeMember(name, flags, null, _target, args);
        }

        private object InvokeManaged(MethodInfo method, object[] args)
        {
            var targetType = _target.GetType();
            // The candidates are public instance methods with the same name and parameter count.
            // An exact parameter-type match is preferred; otherwise the first candidate is used,
            // and its arguments are converted.
            var candidates = targetType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == method.Name && m.GetParameters().Length == args.Length).ToList();
            var exact = candidates.FirstOrDefault(m => m.GetParameters().Select(p => p.ParameterType)
                .SequenceEqual(method.GetParameters().Select(p => p.ParameterType)));
            var targetMethod = exact ?? candidates.FirstOrDefault();
            if (targetMethod == null)
            {
                // An interface implemented explicitly still answers through the interface itself.
                if (method.DeclaringType.IsInstanceOfType(_target))
                {
                    return method.Invoke(_target, args);
                }
                throw new MissingMethodException(targetType.FullName, method.Name);
            }
            var parameters = targetMethod.GetParameters();
            var converted = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Each argument is converted to the target's parameter type. For example, an int 5
                // passed to a double parameter becomes 5.0 through Convert.ChangeType, and an
                // integer passed to an enum parameter goes through Enum.ToObject.
                converted[i] = ConvertResult(args[i], parameters[i].ParameterType);
            }
            var result = targetMethod.Invoke(_target, converted);
            // MethodInfo.Invoke writes by-reference results into converted. Copying them into args
            // lets Invoke's ReturnMessage pass them back to the caller.
            Array.Copy(converted, args, args.Length);
            return result;
        }

        /// <summary>
        /// Adds or removes the handler on the target's event of the same name; for a COM object
        /// the event lives on the sink that is advised to the object's connection point.
        /// </summary>
        private void HookEvent(MethodInfo method, Delegate handler)
        {
            bool adding = method.Name.StartsWith("add_");
            // "add_" is 4 characters long and "remove_" is 7, so add_CameraEvent and
            // remove_CameraEvent both yield "CameraEvent".
            string eventName = method.Name.Substring(adding ? 4 : 7);
            object source = _target;
            if (Marshal.IsComObject(_target))
            {
                // A COM object raises its events through a connection point, so the handler goes
                // on the managed event of the advised sink.
                source = GetSink(method.DeclaringType);
            }

            var eventInfo = source.GetType().GetEvent(eventName);
            if (eventInfo == null)
            {
                throw new MissingMemberException(source.GetType().FullName, eventName);
            }
            // When the interface's handler type differs from the source event's type, a delegate
            // of the source's type is bound to the handler's Invoke; the two signatures must be
            // compatible, or CreateDelegate throws. Removal still works even though a fresh relay
            // is built each time, because delegates with the same target and method compare equal.
            var relay = handler.GetType() == eventInfo.EventHandlerType
                ? handler
                : Delegate.CreateDelegate(eventInfo.EventHandlerType, handler, "Invoke");
            if (adding)
            {
                eventInfo.AddEventHandler(source, relay);
            }
            else
            {
                eventInfo.RemoveEventHandler(source, relay);
            }
        }

        private object GetSink(Type eventsInterface)
        {
            // The interface that declares the event must carry ComEvents, naming the sink class
            // and the source IID.
            var attribute = (ComEventsAttribute)Attribute.GetCustomAttribute(eventsInterface, typeof(ComEventsAttribute));
            if (attribute == null)
            {
                throw new NotSupportedException(eventsInterface.Name + " has no ComEvents attribute");
            }
            object sink;
            if (!_sinks.TryGetValue(eventsInterface, out sink))
            {
                // The sink is advised to the connection point for that IID only once per
                // interface. FindConnectionPoint throws a COMException when the object has no such
                // point. The cookie is discarded, so the sink stays advised for the life of the
                // object.
                sink = Activator.CreateInstance(attribute.SinkType);
                var container = (IConnectionPointContainer)_target;
                IConnectionPoint point;
                var iid = attribute.SourceIid;
                container.FindConnectionPoint(ref iid, out point);
                int cookie;
                point.Advise(sink, out cookie);
                _sinks[eventsInterface] = sink;
            }
            return sink;
        }

        private static object ConvertResult(object value, Type type)
        {
            // Null, void and values already of the right type pass through unchanged.
            if (value == null || type == typeof(void) || type.IsInstanceOfType(value))
            {
                return value;
            }
            // A ref or out parameter type such as Int32& is converted to its element type.
            if (type.IsByRef)
            {
                return ConvertResult(value, type.GetElementType());
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            // Needs an IConvertible value; otherwise it throws InvalidCastException, which Invoke
            // hands back to the caller.
            return Convert.ChangeType(value, type);
        }
    }
}
