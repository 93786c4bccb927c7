/*
 * Uniform reply with a numeric result code, a message and an untyped data payload. The empty
 * constructor leaves 0, null and null.
 */
namespace StudioWebView.Model.Util
{
    public class ServiceResult
    {
        public ServiceResult(int resultCode, string message, object data)
        {
            ResultCode = resultCode;
            Message = message;
            Data = data;
        }   
        public ServiceResult() { }
        public int ResultCode { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
    }
}
