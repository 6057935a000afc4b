namespace Desk.Licenses.Circle
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Circle.CircleSoap")]
    public interface CircleSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateToken", ReplyAction="*")]
        CreateTokenResponse CreateToken(CreateTokenRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateToken", ReplyAction="*")]
        System.Threading.Tasks.Task<CreateTokenResponse> CreateTokenAsync(CreateTokenRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetAvailableFiles", ReplyAction="*")]
        GetAvailableFilesResponse GetAvailableFiles(GetAvailableFilesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetAvailableFiles", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAvailableFilesResponse> GetAvailableFilesAsync(GetAvailableFilesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UploadFile64", ReplyAction="*")]
        UploadFile64Response UploadFile64(UploadFile64Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UploadFile64", ReplyAction="*")]
        System.Threading.Tasks.Task<UploadFile64Response> UploadFile64Async(UploadFile64Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DownloadFile", ReplyAction="*")]
        DownloadFileResponse DownloadFile(DownloadFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/DownloadFile", ReplyAction="*")]
        System.Threading.Tasks.Task<DownloadFileResponse> DownloadFileAsync(DownloadFileRequest request);
    }
}
