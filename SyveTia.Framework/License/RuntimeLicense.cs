namespace SyveTia.License
{
    /// <summary>
    /// A licence granted at run time to a licensed product. No key exists for this product, so
    /// nothing here makes one.
    /// </summary>
    public abstract class RuntimeLicense : System.ComponentModel.License
    {
        public abstract bool IsEvaluationKey { get; }

        public abstract bool IsTemporary { get; }
    }
}
