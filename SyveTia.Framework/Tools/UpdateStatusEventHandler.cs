namespace SyveTia.Tools
{
    /// <summary>
    /// Handles a tool adapter's UpdateStatus event.
    /// </summary>
    public delegate void UpdateStatusEventHandler(StatusUpdateArgs args);
}
