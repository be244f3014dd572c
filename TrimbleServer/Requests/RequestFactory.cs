/*
 * Finds a dedicated handler by scanning this assembly for a type whose base type's first generic
 * argument is exactly the request's runtime type. It builds that type with the request. Null means
 * no handler exists, and DataServer falls back to the reflective generic path.
 */
using System;
using System.Linq;
using System.Reflection;

using DalbeRia.Requests;

namespace TrimbleServer.Requests
{
    public static class RequestFactory
    {
        public static IRequest  CreateRequest(DeviceRequest dev_req)
        {
            // Where should we find these requests?
            // Look in this module... we should create and find them here.
            var asm = typeof(RequestFactory).Assembly;
            var types = asm.GetTypes();

            foreach (var type in types)
            {
                var basetype = type.BaseType;
                if (null == basetype)
                    continue;
                var generictypes = basetype.GetGenericArguments();

                if (!generictypes.Any())
                    continue;

                var t = dev_req.GetType();
                if (generictypes.First() == dev_req.GetType())
                {
                    var ctor = type.GetConstructor(new Type[] { t });

                    // Needs a public constructor that takes exactly the request type; the first
                    // match in type order wins.
                    return (IRequest)ctor.Invoke(new object[] { dev_req });
                }
            }

            return null;
        }
    }
}
