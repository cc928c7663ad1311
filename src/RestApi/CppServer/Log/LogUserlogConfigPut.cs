/*
 * Builds a PUT to the userlog config endpoint, adding a query parameter only for each option the
 * caller sets.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogUserlogConfigPut : RestApiRequestBase
    {
        public LogUserlogConfigPut(ServerData serverData, string sessionId = "", int interval = 0, bool enable = false, bool disable = false)
            : base(serverData, "/admin/log/userlog/config", string.Empty, "PUT")
        {
            // Options left at their defaults are omitted. For example, sessionId "abc", interval
            // 30 and enable true give the query "id=abc&interval=30&enable=1".
            if (!string.IsNullOrEmpty(sessionId))
            {
                Query = "id=" + sessionId;
            }
            if (interval != 0)
            {
                Query += "&interval=" + interval.ToString();
            }
            if (enable)
            {
                Query += "&enable=1";
            }
            if (disable)
            {
                Query += "&disable=1";
            }
        }
    }
}
