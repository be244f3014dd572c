/*
 * Maps a device request onto a device method of the same name by reflection. The request type's
 * name without its "Request" suffix names the method. Request fields fill input parameters by
 * parameter name. Out parameters are copied back into same-named fields of the reply type named
 * with a "Reply" suffix, and a bool return becomes the reply's Ok flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using DalbeRia.Requests;
using DalbeRia.Replies;
using Trimble12d;

namespace TrimbleServer.Requests
{
    public static class GenericRequestHandler
    {
        public static Reply HandleRequest(DeviceRequest dev_req)
        {
            // The exception surfaces as an error reply through the catch in DataServer.
            TrimbleDevice dev = TrimbleDevice.GetDevice(dev_req.DeviceID);
            if(null == dev)
                throw new Exception("Unknown device!");

            Type req_type = dev_req.GetType();

            string req_name = req_type.Name;
            // The suffix is cut by length without checking it, e.g. "GetPositionRequest" gives
            // "GetPosition"; a name shorter than seven characters makes Substring throw.
            req_name = req_name.Substring(0, req_name.Length - "Request".Length);
            
            Type dev_type = dev.GetType();
            var mi = dev_type.GetMethod(req_name);
            if(null == mi)
                throw new Exception("Invalid method");

            // Find the reply type first...
            var asm = req_type.Assembly;
            var types = asm.GetTypes();
            // The reply type is looked up by simple name in the request's assembly; without a
            // match, the base Reply is used, and out values with no matching field are skipped.
            var reply_type = types.FirstOrDefault(x => x.Name == (req_name + "Reply"));

            if (null == reply_type)
            {
                reply_type = typeof(Reply);
            }

            Reply r = (Reply)reply_type.GetConstructor(Type.EmptyTypes).Invoke(null);

            var paramlist = mi.GetParameters();

            List<object> parameters = new List<object>();
            Dictionary<FieldInfo, int> outs = new Dictionary<FieldInfo, int>();
            // Out slots start as null with their array index recorded, because Invoke writes out
            // values back into the arguments array.
            foreach (var param in paramlist)
            {
                if (param.IsRetval)
                {
                    continue;
                }
                else if (param.IsOut)
                {
                    var fif = reply_type.GetField(param.Name);
                    if (null == fif)
                    {
                        continue;
                    }

                    parameters.Add(null);
                    outs[fif] = parameters.Count - 1;
                }
                else
                {
                    var fif = req_type.GetField(param.Name);

                    if (null == fif)
                    {
                        continue;
                    }

                    var o = fif.GetValue(dev_req);
                    parameters.Add(o);
                }
            }

            var arrParam = parameters.ToArray();

            object result = null;
            try
            {
                // Invoke wraps exceptions thrown by the method in TargetInvocationException, which
                // is why the inner message is preferred below.
                result = mi.Invoke(dev, arrParam);
            }
            catch (Exception ex)
            {
                r.Ok = false;

                if(null != ex.InnerException)
                    r.ErrorMessage = ex.InnerException.Message;
                else
                    r.ErrorMessage = ex.Message;

                return r;
            }

            try
            {
                // Assign the return value
                if (mi.ReturnType == null || mi.ReturnType == typeof(void))
                {
                    r.Ok = true;
                }
                else if (mi.ReturnType == typeof(bool))
                {
                    // Other return types are discarded, and Ok stays as the reply's constructor
                    // left it.
                    r.Ok = (bool)result;
                }

                foreach (var fif in outs.Keys)
                {
                    var idx = outs[fif];
                    var value = arrParam[idx];

                    if (null == value)
                    {
                        // We don't need to do anything here
                    }
                    else
                    {
                        fif.SetValue(r, value);
                    }
                }
                return r;
            }
            catch (Exception ex)
            {
                r.Ok = false;
                // Reached, for example, when an out value's type does not fit the reply field's
                // type.
                r.ErrorMessage = "Unable to unwrap parameters: " + ex.Message;
                return r;
            }
        }
    }
}
