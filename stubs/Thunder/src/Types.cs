// A small working replacement for the download engine's wrapper, written from this project's callers
// (DownloaderControlViewModel): the task, progress and proxy types that XLService reads and fills.
namespace Thunder.Core.Type
{
    public enum DownTaskStatus
    {
        WAITTING,
        DOWNLOADING,
        STOPPING,
        STOPPED,
        SUCCEED,
        FAILED
    }

    public enum TaskErrorType
    {
        THUNDER_ERROR_UNKNOWN,
        THUNDER_ERROR_CREATEFILE,
        THUNDER_ERROR_DELETEFILE,
        THUNDER_ERROR_FILEVERIFY,
        THUNDER_ERROR_PIECEVERIFY,
        THUNDER_ERROR_READSPACE,
        THUNDER_ERROR_RENAME,
        THUNDER_ERROR_WRITESPACE,
        THUNDER_ERROR_INVALID,
        THUNDER_ERROR_NOTIP,
        THUNDER_ERROR_QUERY_FAILED,
        THUNDER_ERROR_PROXY_AUTH_TYPE_UNKOWN,
        THUNDER_ERROR_PROXY_AUTH_TYPE_FAILED,
        THUNDER_ERROR_TIMEOUT,
        THUNDER_ERROR_CRASHED,
        THUNDER_ERROR_CANCEL
    }

    public enum DownProxyType
    {
        UNKNOWN,
        HTTP,
        SOCK4,
        SOCK5
    }

    public class DownTaskParam
    {
        public string szTaskUrl;
        public string szFilename;
        public string szSavePath;
    }

    /// <summary>
    /// fPercent is a fraction 0..1; sizes and speed are in bytes (speed per second).
    /// </summary>
    public class DownTaskInfo
    {
        public DownTaskStatus stat;
        public TaskErrorType fail_code;
        public double fPercent;
        public long nTotalDownload;
        public long nTotalSize;
        public long nSpeed;
    }

    public class DownProxyInfo
    {
        public bool Proxy;
        public bool IEProxy;
        public DownProxyType PType;
        public string Host;
        public int Port;
        public string Username;
        public string Password;
    }
}
