<%@ Page Language="C#" %>
<%-- Stand-in for the wider application's sign-in, which sets Session["DepartmentId"]: choose a department and open the page. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.Form["departmentid"] != null)
        {
            Session["DepartmentId"] = Convert.ToInt32(Request.Form["departmentid"]);
            Response.Redirect("Academics/ihworkshop.aspx");
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><title>College administration</title></head>
<body>
    <form method="post" action="Default.aspx">
        Department id <input type="text" name="departmentid" value="1" />
        <input type="submit" value="In-House Workshops" />
    </form>
</body>
</html>
