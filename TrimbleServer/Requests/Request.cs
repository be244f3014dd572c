/*
 * Base for dedicated handlers; RequestFactory matches a handler by its generic argument T.
 */
using Trimble12d;
using DalbeRia.Requests;
using DalbeRia.Replies;

namespace TrimbleServer.Requests
{
    public abstract class Request<T> : IRequest  where T : DeviceRequest
    {
        protected T _data;
        public abstract Reply Run();

        public Request(T data) 
        {
            _data = data;
        }    

    }
}
