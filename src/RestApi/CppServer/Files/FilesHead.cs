using System.Net;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Files
{
  /// <summary>
  /// The file path is appended to the URL as given, without escaping, so callers must pass a path
  /// already valid in a URL.
  /// </summary>
  internal class FilesHead : RestApiRequestBase
  {
    /// <summary>
    /// Creates instance to call REST API to get file info
    /// </summary>
    /// <param name="serverData"></param>
    public FilesHead(ServerData serverData, string filePath) : base(serverData, "/admin/files/" + filePath, "", "HEAD")
    {
    }
  }

  internal class FilesHeadEventArgs : RestApiEventArgs
  {
    public FilesHeadEventArgs(RestApiEventArgs args) : base(args)
    {
    }

    /// <summary>
    /// Gets or sets the webs request's response for use as the return value of the request
    /// </summary>
    public HttpWebResponse Response
    {
      // Holds the raw HEAD reply, which carries headers only and no body.
      get;
      set;
    }
  }
}
