/*
 * What RequestFactory returns and DataServer runs to produce a reply.
 */
using DalbeRia.Replies;

namespace TrimbleServer.Requests
{
    public interface IRequest
    {
        Reply Run();
    }
}
