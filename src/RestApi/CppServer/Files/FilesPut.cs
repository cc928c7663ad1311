
/*
 * Builds a PUT request that uploads raw bytes to /admin/files/{filePath}, with an empty query
 * string and a caller-chosen content type.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Files
{
    internal class FilesPut : RestApiRequestBase
    {
        public FilesPut(ServerData serverData, string filePath, byte[] fileData, string contentType = "application/octet-stream") :
            base(serverData, $"/admin/files/{filePath}", "", "PUT")
        {
            SetRequestBody(fileData);
            // The content type is applied only when the base constructor produced a request
            // object.
            if (Request != null)
            {
                Request.ContentType = contentType;
            }
        }
    }
}
