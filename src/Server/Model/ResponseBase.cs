/*
 * Common envelope of server replies: a status code, a message and a payload of type T. The samples
 * carry code 0 with msg success, and ExceptionInterceptor lets a 200 reply through only when its
 * code field is 0.
 */
namespace ZalbeDex.UploadMeterData.Server.Model;

public class ResponseBase<T>
{
    public int code { get; set; }
    public string msg { get; set; }
    public T data { get; set; }
}
