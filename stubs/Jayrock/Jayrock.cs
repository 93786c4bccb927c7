// Stand-in for the Jayrock JSON-RPC library: the method attribute, the HTTP handler that
// dispatches JSON-RPC calls to its [JsonRpcMethod] methods, and JsonConvert.Export. JSON is
// read and written by Newtonsoft.Json: CLR property names, enums as names, ISO dates.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Jayrock.JsonRpc
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JsonRpcMethodAttribute : Attribute
    {
        public JsonRpcMethodAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace Jayrock.Json.Conversion
{
    public static class JsonConvert
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static void Export(object value, StringBuilder output)
        {
            output.Append(Newtonsoft.Json.JsonConvert.SerializeObject(value, Settings));
        }
    }
}

namespace Jayrock.JsonRpc.Web
{
    /// <summary>
    /// A POST is a JSON-RPC call (the body, or the form field JSON-RPC); a GET asks for the feature
    /// named by its query ("help" when there is none), and only "rpc" is served here.
    /// </summary>
    public abstract class JsonRpcHandler : IHttpHandler
    {
        public HttpContext Context { get { return HttpContext.Current; } }
        public HttpApplicationState Application { get { return Context.Application; } }
        public HttpSessionState Session { get { return Context.Session; } }
        public HttpRequest Request { get { return Context.Request; } }
        public HttpResponse Response { get { return Context.Response; } }

        bool IHttpHandler.IsReusable { get { return false; } }

        protected virtual object GetFeatureByName(string name)
        {
            return name == "rpc" ? new RpcFeature(this) : null;
        }

        public void ProcessRequest(HttpContext context)
        {
            string query = context.Request.Url.Query.TrimStart('?');
            string name = context.Request.HttpMethod == "POST" ? "rpc" : (query.Length > 0 ? query : "help");
            IHttpHandler feature = GetFeatureByName(name) as IHttpHandler;
            if (feature == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Write("No such feature: " + name);
                return;
            }
            feature.ProcessRequest(context);
        }

        private sealed class RpcFeature : IHttpHandler
        {
            private readonly JsonRpcHandler _service;

            public RpcFeature(JsonRpcHandler service)
            {
                _service = service;
            }

            public bool IsReusable { get { return false; } }

            public void ProcessRequest(HttpContext context)
            {
                string text = context.Request.Form["JSON-RPC"];
                if (text == null)
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        text = reader.ReadToEnd();
                }
                JObject reply = new JObject();
                JToken id = null;
                JsonSerializer serializer = JsonSerializer.Create(Json.Conversion.JsonConvert.Settings);
                try
                {
                    JObject call = JObject.Parse(text);
                    id = call["id"];
                    reply["result"] = JToken.FromObject(Invoke(call, serializer) ?? JValue.CreateNull(), serializer);
                }
                catch (Exception e)
                {
                    if (e is TargetInvocationException && e.InnerException != null)
                        e = e.InnerException;
                    reply["error"] = new JObject { { "name", "JSONRPCError" }, { "message", e.Message } };
                }
                reply.AddFirst(new JProperty("id", id));
                context.Response.ContentType = "application/json";
                context.Response.Write(reply.ToString(Formatting.None));
            }

            /// <summary>
            /// Binds the params (an array by position, or an object by name) to the method's
            /// parameters; a missing one takes its type's default.
            /// </summary>
            private object Invoke(JObject call, JsonSerializer serializer)
            {
                string name = (string)call["method"];
                MethodInfo method = _service.GetType().GetMethods().FirstOrDefault(m =>
                    m.GetCustomAttributes(typeof(JsonRpcMethodAttribute), true).Cast<JsonRpcMethodAttribute>().Any(a => a.Name == name));
                if (method == null)
                    throw new MissingMethodException("The method '" + name + "' was not found.");
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = new object[parameters.Length];
                JToken input = call["params"];
                for (int i = 0; i < parameters.Length; i++)
                {
                    JToken arg = input is JArray ? (i < input.Count() ? input[i] : null)
                        : input is JObject ? ((JObject)input).GetValue(parameters[i].Name, StringComparison.OrdinalIgnoreCase) : null;
                    Type type = parameters[i].ParameterType;
                    args[i] = arg == null || arg.Type == JTokenType.Null
                        ? (type.IsValueType ? Activator.CreateInstance(type) : null)
                        : arg.ToObject(type, serializer);
                }
                return method.Invoke(_service, args);
            }
        }
    }
}
