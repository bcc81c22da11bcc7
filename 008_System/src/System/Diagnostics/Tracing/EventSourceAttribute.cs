using System;

namespace System.Diagnostics.Tracing
{
    /// <summary>
    /// 用于指定Event Source的配置
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class EventSourceAttribute : Attribute
    {
        /// <summary>
        /// Read once by the EventSource constructor; Guid must parse as a GUID there.
        /// </summary>
        public EventSourceAttribute() { }
        /// <summary>
        /// EventSource的名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// EventSource的GUID
        /// </summary>
        public string Guid { get; set; }
        /// <summary>
        /// 本地化的资源文件位置
        /// </summary>
        public string LocalizationResources { get; set; }
    }
}
