namespace SyveTia.Tools
{
    /// <summary>
    /// A cross-reference format of a document: its name and its definition.
    /// </summary>
    public class DocumentXRef
    {
        public DocumentXRef(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
