namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// A result for the host: 1 ok, 0 pending or information, 2 partial, below zero a failure
    /// (an HRESULT where there is one).
    /// </summary>
    public class StudioXmlStatus : IStudioOpcStatus
    {
        public StudioXmlStatus(int code, string text)
        {
            StatusCode = code;
            StatusText = text;
        }

        public int StatusCode { get; private set; }

        public string StatusText { get; private set; }

        public bool IsBad
        {
            get { return StatusCode < 0; }
        }
    }
}
