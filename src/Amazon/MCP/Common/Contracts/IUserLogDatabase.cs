/*
 * Store of UserLog entries: adds logs and lists all known users.
 */
using System.Collections.Generic;

namespace Amazon.MCP.Common.Contracts
{
    public interface IUserLogDatabase : IStartablePostContainerBuild
    {
        void Add(UserLog log);
        List<string> AllUsers();
    }
}
