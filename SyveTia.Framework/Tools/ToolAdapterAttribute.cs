using System;

namespace SyveTia.Tools
{
    /// <summary>
    /// Marks the class of a plug-in's assembly that the application creates as its tool adapter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ToolAdapterAttribute : Attribute
    {
        public ToolAdapterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
