using System;

namespace SyveTia.Tools
{
    /// <summary>
    /// A document extension that a tool adapter handles, and the name of that document type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ToolAdapterExtensionAttribute : Attribute
    {
        public ToolAdapterExtensionAttribute(string extension, string documentTypeName)
        {
            Extension = extension;
            DocumentTypeName = documentTypeName;
        }

        public string Extension { get; }

        public string DocumentTypeName { get; }
    }
}
