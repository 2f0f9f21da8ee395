namespace SyveTia.Tools
{
    /// <summary>
    /// A document of a project.
    /// </summary>
    public class DocumentEntry
    {
        /// <summary>
        /// Whether the document is a topic, or a book that holds other documents.
        /// </summary>
        public enum DocumentType
        {
            Topic,
            Book,
        }
    }
}
