using System.ComponentModel;

namespace BELLERIA.Runtime
{
    /// <summary>
    /// e-document runtime provided data event aurgment.
    /// </summary>
    public class ProvideDataEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Inherits Cancel from CancelEventArgs, so a handler can set it to true to ask the sender
        /// to skip providing data.
        /// </summary>
        public ProvideDataEventArgs():base()
        {
        }
    }

    public delegate void ProvideDataEventHandler(XMLTreeInstance sender, ProvideDataEventArgs e);
}
