// Stand-in for the Ajax.NET library (Ajax.dll), which no registry serves: written from this site's callers only.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using System.Web.UI;

namespace Ajax
{
    public enum HttpSessionStateRequirement { ReadWrite }

    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute
    {
        /// <summary>
        /// The session requirement is ignored in this stub, and the handler always takes session
        /// state; Ajax.NET uses the requirement given here to decide what session access a method
        /// gets.
        /// </summary>
        public AjaxMethodAttribute(HttpSessionStateRequirement requirement) { }
    }

    public static class Utility
    {
        const string CallScript = "function AjaxCall(url, args) { args = Array.prototype.slice.call(args); var callback = args.pop();"
            + " var request = new XMLHttpRequest(); request.open('POST', url, true);"
            + " request.onload = function () { callback(JSON.parse(request.responseText)); };"
            + " request.send(JSON.stringify(args)); }\n";

        public static void RegisterTypeForAjax(Type type)
        {
            Page page = (Page)HttpContext.Current.Handler;
            string url = VirtualPathUtility.ToAbsolute("~/ajax/" + type.FullName + ".ashx") + "?m=";
            StringBuilder script = new StringBuilder(CallScript + "var " + type.Name + " = {");
            foreach (MethodInfo method in type.GetMethods())
            {
                if (method.IsDefined(typeof(AjaxMethodAttribute), false))
                {
                    script.Append("\n" + method.Name + ": function () { AjaxCall('" + url + method.Name + "', arguments); },");
                }
            }
            page.ClientScript.RegisterClientScriptBlock(typeof(Utility), type.FullName, script.ToString().TrimEnd(',') + "\n};", true);
        }
    }

    // Registered in web.config for ajax/*.ashx: runs the method named with the posted JSON arguments, answers {value, error}.
    public class AjaxHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            object value = null;
            string error = null;
            try
            {
                Type type = BuildManager.GetType(Path.GetFileNameWithoutExtension(context.Request.FilePath), true);
                MethodInfo method = type.GetMethod(context.Request.QueryString["m"] ?? string.Empty);
                if (method == null || !method.IsDefined(typeof(AjaxMethodAttribute), false))
                {
                    throw new MissingMethodException(type.FullName, context.Request.QueryString["m"]);
                }
                ArrayList args = json.Deserialize<ArrayList>(new StreamReader(context.Request.InputStream).ReadToEnd());
                ParameterInfo[] parameters = method.GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                {
                    args[i] = json.ConvertToType(args[i], parameters[i].ParameterType);
                }
                value = method.Invoke(Activator.CreateInstance(type), args.ToArray());
            }
            catch (Exception ex)
            {
                error = (ex is TargetInvocationException ? ex.InnerException : ex).Message;
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(json.Serialize(new { value, error }));
        }
    }
}
