/*
 * Registers a native event provider and writes events through it for derived event classes. The
 * constructor reads the subclass's EventSourceAttribute for a name and guid, then registers and
 * keeps both the returned status and handle. Subclasses call the protected WriteEvent overloads
 * from their own event methods. Each overload reads the calling method's EventAttribute to pick
 * level, opcode and task, and otherwise uses LogAlways, Info and None. Dispose later releases the
 * registration.
 */
using System.Diagnostics;
using System.Reflection;
using XboxMusic.Interop;

namespace System.Diagnostics.Tracing
{
    public class EventSource : IDisposable
    {
        uint registerRet;
        ulong regHandle = 0;
        Guid guid;
        bool disposed;

        public EventSource()
        {
            // GetType returns the runtime subclass, so the attribute is looked up on the derived
            // class; passing false ignores attributes declared only on its base classes.
            Type type = this.GetType();
            object[] typeAttrs = type.GetCustomAttributes(typeof(EventSourceAttribute), false);
            var typeAttr = typeAttrs.Length > 0 ? typeAttrs[0] as EventSourceAttribute : null;
            if (typeAttr != null)
            {
                this.Name = typeAttr.Name;
                this.Guid = new Guid(typeAttr.Guid);
            }
            // Registration runs even without the attribute; the status is kept so Dispose can tell
            // whether there is a handle to release.
            registerRet = EventSourceLib.EventRegister(this.Guid, out regHandle);
        }

        public Guid Guid
        {
            get { return guid; }
            set
            {
                if(guid != value)
                {
                    guid = value;
                }
            }
        }

        public string Name { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void WriteEvent(ushort eventId)
        {
            EventLevel level = EventLevel.LogAlways;
            EventTask task = EventTask.None;
            EventOpcode opcode = EventOpcode.Info;
            // StackTrace为调用层次，EventSource应该只是作为基类来供用户自定义事件类型
            // 使用该助手类的事件系统应该派生出自己的子类
            // 所以调用层次中最后一项为子类中的方法
            StackTrace trace = new StackTrace();
            // Frame 1 is the direct caller, so WriteEvent must be called straight from the
            // attributed event method; going through another helper method reads that helper's
            // attributes instead.
            StackFrame frame = trace.GetFrame(1);
            var method = frame.GetMethod();
            // only find EventAttribute
            EventAttribute attr = method.GetCustomAttribute(typeof(EventAttribute))
                                  as EventAttribute;
            if (attr != null)
            {
                level = attr.Level;
                opcode = attr.Opcode;
                task = attr.Task;
            }
            // Keyword and value are always sent as zero, and the enum settings are narrowed to the
            // byte and ushort widths the native call takes.
            EventSourceLib.EventWrite(regHandle, eventId, value: 0,
                level: (byte)level, 
                opcode: (byte)opcode, 
                task: (ushort)task, 
                keyword: 0);
        }

        protected void WriteEvent(ushort eventId, string message)
        {
            EventLevel level = EventLevel.LogAlways;
            EventTask task = EventTask.None;
            EventOpcode opcode = EventOpcode.Info;
            StackTrace trace = new StackTrace();
            StackFrame frame = trace.GetFrame(1);
            var method = frame.GetMethod();
            EventAttribute attr = method.GetCustomAttribute(typeof(EventAttribute))
                                  as EventAttribute;
            if (attr != null)
            {
                level = attr.Level;
                opcode = attr.Opcode;
                task = attr.Task;
            }
            EventSourceLib.EventWrite(regHandle, eventId, value: 0,
                level: (byte)level,
                opcode: (byte)opcode,
                task: (ushort)task,
                keyword: 0,
                message: message);
        }

        protected void WriteEvent(ushort eventId, uint value)
        {
            EventLevel level = EventLevel.LogAlways;
            EventTask task = EventTask.None;
            EventOpcode opcode = EventOpcode.Info;
            StackTrace trace = new StackTrace();
            StackFrame frame = trace.GetFrame(1);
            var method = frame.GetMethod();
            EventAttribute attr = method.GetCustomAttribute(typeof(EventAttribute))
                                  as EventAttribute;
            if (attr != null)
            {
                level = attr.Level;
                opcode = attr.Opcode;
                task = attr.Task;
            }
            // The caller's number travels as value32, while the separate value argument stays zero
            // as in the other overloads.
            EventSourceLib.EventWriteUint32(regHandle, eventId, value: 0,
                level: (byte)level,
                opcode: (byte)opcode,
                task: (ushort)task,
                keyword: 0,
                value32: value);
        }

        protected virtual void Dispose(bool disposing)
        {
            if(!disposed)
            {
                if (disposing)
                {
                    // Unregisters only when registration reported status zero and produced a
                    // nonzero handle.
                    if (registerRet == 0 && regHandle != 0)
                        EventSourceLib.EventUnregister(regHandle);
                }
            }
            // Set on every call, so a second Dispose does nothing.
            disposed = true;
        }
    }
}
