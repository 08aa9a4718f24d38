<%@ WebHandler Language="C#" Class="Upload" %>
// Saves the brochure posted by Academics/ihworkshop.aspx in Brochures/ and answers the name it is stored under.
using System;
using System.IO;
using System.Web;

public class Upload : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        HttpPostedFile file = context.Request.Files[0];
        string folder = context.Server.MapPath("~/Brochures");
        string name = DateTime.Now.Ticks + "_" + Path.GetFileName(file.FileName);
        Directory.CreateDirectory(folder);
        file.SaveAs(Path.Combine(folder, name));
        context.Response.ContentType = "text/plain";
        context.Response.Write(name);
    }
}
