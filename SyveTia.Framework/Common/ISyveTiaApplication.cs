namespace SyveTia.Common
{
    /// <summary>
    /// The application that hosts a plug-in; handed to the plug-in when it is created.
    /// </summary>
    public interface ISyveTiaApplication
    {
    }
}
