namespace Desk.Licenses.Circle
{
    // The message types of the file service that CircleSoap names; nothing reads or sets their
    // content.
    public class CreateTokenRequest { }
    public class CreateTokenResponse { }
    public class GetAvailableFilesRequest { }
    public class GetAvailableFilesResponse { }
    public class UploadFile64Request { }
    public class UploadFile64Response { }
    public class DownloadFileRequest { }
    public class DownloadFileResponse { }
}
