/*
 * Serves Ajax calls that list, show, save, search and delete in-house workshop records for the
 * department held in the session. Every Ajax method first reads Session["DepartmentId"] and
 * returns the text "SE" when it is missing or not positive. Otherwise it calls a data-access
 * object and returns either an HTML fragment or a status string to client script. The list offers
 * add, edit and delete hooks; the detail form is then posted back to SaveIHWorkshop as parallel
 * arrays, which are packed into three tables for one insert/update call.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Academics_ihworkshop : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Registers this class with the Ajax library so client script can call the methods marked
        // AjaxMethod below.
        Ajax.Utility.RegisterTypeForAjax(typeof(Academics_ihworkshop));
    }
    /// <summary>
    /// Null becomes an empty string, so callers can pass database text straight in. The apostrophe
    /// is also encoded because all generated attributes are single-quoted; for example, O'Brien
    /// becomes O&amp;#39;Brien and cannot close value='...' early.
    /// </summary>
    private static string Html(string value)
    {
        return HttpUtility.HtmlEncode(value ?? string.Empty).Replace("'", "&#39;");
    }
    [Ajax.AjaxMethod(Ajax.HttpSessionStateRequirement.ReadWrite)]
    public string FillIHWorkshops(bool allownew, bool allowedit, bool allowdelete)
    {
        System.Text.StringBuilder strb = new System.Text.StringBuilder();
        // A missing session value leaves departmentid at 0, which selects the "SE" branch.
        // Convert.ToInt16 throws on a value above 32767 or on non-numeric text, and this method
        // has no catch for it.
        int departmentid=0; if(Session["DepartmentId"]!=null){departmentid=Convert.ToInt16(Session["DepartmentId"]);}
        if (departmentid > 0)
        {

            NsCAPDAL.CAPAdminDAL objDAL = new NsCAPDAL.CAPAdminDAL();
            // A null table is reported as an error, while an empty table is not an error and
            // simply renders no rows.
            System.Data.DataTable dtable = objDAL.GetInHouseWorkshops(departmentid);
            if (dtable != null)
            {
                // Passing 0 to onWorkshopShowClick marks a new record, because
                // ShowIHWorkshopDetails loads nothing when serialno is not positive.
                if (allownew)
                {
                    strb.Append("<table>");
                        strb.Append("<tr><td align='center'><input type='button' value='Add New' class='newbuttonStyle' onclick='onWorkshopShowClick(0)'/></td></tr>");
                    strb.Append("</table>");
                }
                // With no rows, the result is only the Add New button, or an empty string when
                // allownew is false; no "no records" text is produced.
                if (dtable.Rows.Count > 0)
                {
                    strb.Append("<table width='90%' cellpadding='2' cellspacing='0' class='popupTable' id='tblihworkshops'>");
                    strb.Append("<tr class='gvHeaderStyle'>");
                    strb.Append("<td align='center'>Sl.No</td>");
                    strb.Append("<td align='left'>Theme</td>");
                    strb.Append("<td align='center'>From Date</td>");
                    strb.Append("<td align='center'>To Date</td>");
                    strb.Append("<td></td>");
                    strb.Append("<td></td>");
                    strb.Append("</tr>");
                    // The displayed number is the 1-based row position, not the record key; the
                    // key is serialno, which the action buttons use.
                    int slno = 1;
                    foreach (System.Data.DataRow dr in dtable.Rows)
                    {
                        strb.Append("<tr>");
                        strb.Append("<td align='center'>" + slno + "</td>");
                        strb.Append("<td align='left'>" + Html(dr["theme"].ToString()) + "</td>");
                        strb.Append("<td align='left'>" + Html(dr["fdate"].ToString()) + "</td>");
                        strb.Append("<td align='left'>" + Html(dr["tdate"].ToString()) + "</td>");
                        strb.Append("<td align='center'>");
                        if (allowedit)
                        {
                            // serialno is written unquoted into the script call, so the client
                            // receives it as a number; the edit and delete buttons pass the same
                            // key.
                            strb.Append("<div class='editimage' onclick='onWorkshopShowClick(" + dr["serialno"].ToString() + ")'></div>");
                        }
                        strb.Append("</td>");
                        strb.Append("<td align='center'>");
                        if (allowdelete)
                        {
                            strb.Append("<div class='deleteimage' onclick='onIHWorkshopDeleteClick(" + dr["serialno"].ToString() + ")'></div>");
                        }
                        strb.Append("</td>");
                        strb.Append("</tr>");
                        slno++;
                    }
                    strb.Append("</table>");
                }
            }
            else
            {
                strb.Append("<span class='style24'>Error while getting details</span>");
            }
        }
        else
        {
            // "SE" is a sentinel the client must compare against exactly, since every other result
            // of this method is markup.
            strb.Append("SE");
        }
        return strb.ToString();
    }

    [Ajax.AjaxMethod(Ajax.HttpSessionStateRequirement.ReadWrite)]
    public string ShowIHWorkshopDetails(int serialno)
    {
        System.Text.StringBuilder strb = new System.Text.StringBuilder();

        int departmentid = 0; if (Session["DepartmentId"] != null) { departmentid = Convert.ToInt16(Session["DepartmentId"]); }
        if (departmentid > 0)
        {
            // These defaults make an empty form when serialno is 0 or no record is found.
            string theme=string.Empty,objective=string.Empty,fromdate=string.Empty,todate=string.Empty,description=string.Empty;
            int noofattended = 0;
            System.Data.DataTable dtcommittes=new DataTable();
            System.Data.DataTable dtcommittestaff=new DataTable();
            System.Data.DataTable dtcommittesstudents=new DataTable();
            System.Data.DataTable dtempdetails = new DataTable();
            if (serialno > 0)
            {
                 NsCAPDAL.CAPAdminDAL objDAL=new NsCAPDAL.CAPAdminDAL();
                 System.Data.DataSet ds=objDAL.GetInHouseWorkshopDetails(serialno, departmentid);
                 // The data set must hold at least four tables in this order: workshop,
                 // committees, committee staff, committee students. With fewer tables the form
                 // renders blank, as for a new record.
                 if (ds != null && ds.Tables.Count >= 4)
                 {
                    
                    System.Data.DataTable dtmain = ds.Tables[0];
                    dtcommittes = ds.Tables[1];
                    dtcommittestaff = ds.Tables[2];
                    dtcommittesstudents = ds.Tables[3];
                     // Only the first row is used; an empty main table leaves the defaults in
                     // place.
                     if (dtmain.Rows.Count > 0)
                     {
                         System.Data.DataRow dr = dtmain.Rows[0];
                         theme = dr["theme"].ToString().Trim();
                         objective = dr["objective"].ToString().Trim();
                         fromdate = dr["fdate"].ToString();
                         todate = dr["tdate"].ToString();
                         description = dr["remarks"].ToString().Trim();
                         noofattended = Convert.ToInt16(dr["noa"]);
                     }
                 }
            }
            NsCAPDAL.CAPEmpDAL empobj = new NsCAPDAL.CAPEmpDAL();
            // The department's employee list is used twice: once for each committee's staff table
            // and once for the hidden template table at the end.
            System.Data.DataTable dtemployees = empobj.GetEmployeeList(departmentid,'0');
            strb.Append("<table width='90%' cellpadding='2' cellspacing='0' class='popupTable'>");
                strb.Append("<tr>");
                    strb.Append("<td style='width:30%' align='left'>Theme</td>");
                    strb.Append("<td align='left'><textarea id='txttheme' rows='2' cols='80'>" + Html(theme) + "</textarea></td>");
                strb.Append("</tr>");
                strb.Append("<tr>");
                    strb.Append("<td align='left'>Objective</td>");
                    strb.Append("<td align='left'><textarea id='txtobjective' rows='2' cols='80'>" + Html(objective) + "</textarea></td>");
                strb.Append("</tr>");
                strb.Append("<tr>");
                    strb.Append("<td align='left'>Duration</td>");
                    strb.Append("<td align='left' nowrap='nowrap'><input type='text' id='txtfdate' value='" + Html(fromdate) + "' class='datePicker'/>&nbsp;To&nbsp;<input type='text' id='txttdate' value='" + Html(todate) + "' class='datePicker'/></td>");
                strb.Append("</tr>");
                strb.Append("<tr>");
                    strb.Append("<td align='left'>Description</td>");
                    strb.Append("<td align='left'><textarea id='txtdescription' rows='5' cols='80'>" + Html(description) + "</textarea></td>");
                strb.Append("</tr>");
                strb.Append("<tr>");
                    strb.Append("<td align='left'>No.of Attended</td>");
                    // Unlike the other fields, the count is not passed through Html because it is
                    // an integer.
                    strb.Append("<td align='left'><input type='text' id='txtnoa' style='width:50px;text-align:center' value='"+noofattended+"' onkeypress='validate(event)'/></td>");
                strb.Append("</tr>");
                strb.Append("<tr>");
                    strb.Append("<td align='left'>Upload Broucher</td>");
                    strb.Append("<td align='left'><input type='file' id='filebroucher'/></td>");
                strb.Append("</tr>");
                strb.Append("<tr>");
                    strb.Append("<td align='left'></td>");
                    strb.Append("<td align='left'><span id='spnfile'></span></td>");
                strb.Append("</tr>");
                strb.Append("<tr>");
                    strb.Append("<td align='right'>No.Of Comittes</td>");
                    // The committee count is left blank for a new record; for an existing one it
                    // is the number of committee rows, for example 3 when three committees are
                    // stored.
                    strb.Append("<td align='left'><input type='text' id='txtno' style='width:50px;text-align:center' value='" + (serialno>0?dtcommittes.Rows.Count.ToString():string.Empty) + "' onblur='onnocomitteblur(this)'/></td>");
                strb.Append("</tr>");
                strb.Append("<tr><td valign='top' colspan='2'>");
                strb.Append("<div id='divcomittes'>");
                    // Each committee's element ids carry its comitteno, so committee 2 gets
                    // divcom_2, txtname_2, tblstaff_2 and tblstudents_2; client script locates a
                    // committee's inputs by these ids.
                    foreach (System.Data.DataRow dr in dtcommittes.Rows)
                    {
                        strb.Append("<h1>Comitte-" + dr["comitteno"].ToString() + "</h1>");
                        strb.Append("<div name='comitte' id='divcom_" + dr["comitteno"].ToString() + "'>");
                        strb.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
                        strb.Append("<tr><td align='right'>Comitte Name</td><td align='left'><input type='text' id='txtname_" + dr["comitteno"].ToString() + "' value='" + Html(dr["comittename"].ToString()) + "' maxlength='50' style='width:75%'/></td></tr>");
                        strb.Append("<tr class='gvHeaderStyle'><td width='50%' align='left'>Staff</td><td align='left'>Students</td></tr>");
                        strb.Append("<tr>");
                            strb.Append("<td valign='top'>");
                                strb.Append("<div style='height:200px;overflow-y:scroll'>");
                                strb.Append("<table width='100%' cellpadding='2' cellspacing='0' name='staff'  id='tblstaff_" + dr["comitteno"].ToString() + "' class='popupTable'>");
                                    strb.Append("<tr class='gvHeaderStyle'><td></td><td>Staff Name</td><td>Designation</td></tr>");
                                    foreach (System.Data.DataRow drstaff in dtemployees.Rows)
                                    {
                                        // The filter text is built from the two ids; for committee
                                        // 2 and employee 15 it reads "comitteno=2 and staffid=15".
                                        // A match marks that employee as a member: the checkbox is
                                        // checked, and the designation box is enabled and filled
                                        // from the first matching row.
                                        System.Data.DataRow[] drs=dtcommittestaff.Select("comitteno="+dr["comitteno"].ToString()+" and staffid="+drstaff["employeeid"].ToString());
                                        strb.Append("<tr>");
                                            strb.Append("<td><input type='checkbox' value='" + drstaff["employeeid"].ToString() + "' "+(drs.Length>0?"checked='checked'":string.Empty)+" onclick='onStaffCbClick(this)'/></td>");
                                            strb.Append("<td align='left'>" + Html(drstaff["employeename"].ToString()) + "</td>");
                                            // A non-member's designation box is disabled, and
                                            // onStaffCbClick is wired to the checkbox that sits
                                            // beside it.
                                            strb.Append("<td align='left'><input type='text' name='designation' value='"+(drs.Length>0?Html(drs[0]["designation"].ToString()):string.Empty)+"' "+(drs.Length==0?"disabled='disabled'":string.Empty)+" /></td>");
                                        strb.Append("</tr>");
                                    }
                                strb.Append("</table>");
                                strb.Append("</div>");
                            strb.Append("</td>");
                            strb.Append("<td valign='top'>");
                                strb.Append("<table width='100%' cellpadding='2' cellspacing='0' class='popupTable' name='students'  id='tblstudents_" + dr["comitteno"].ToString() + "'>");
                                    strb.Append("<tr><td>Search by name</td><td align='left'><input type='text' name='studentsearch' style='width:90%'/></td></tr>");
                                    // Stored students are written in the same row shape that
                                    // SearchStudents returns, with studentid in the name
                                    // attribute, so client code can treat loaded rows and searched
                                    // rows alike.
                                    System.Data.DataRow[] drsstudents = dtcommittesstudents.Select("comitteno=" + dr["comitteno"].ToString());
                                    foreach (System.Data.DataRow drstu in drsstudents)
                                    {
                                        strb.Append("<tr name='"+drstu["studentid"].ToString()+"'>");
                                        strb.Append("<td>" + Html(drstu["rollno"].ToString()) + "</td>");
                                        strb.Append("<td>" + Html(drstu["studentname"].ToString()) + "</td>");
                                        strb.Append("</tr>");
                                    }
                                strb.Append("</table>");
                            strb.Append("</td>");
                        strb.Append("</tr>");
                        strb.Append("</table>");
                        strb.Append("</div>");
                    }

                strb.Append("</div>");
                strb.Append("</td></tr>");
                strb.Append("<tr><td>&nbsp;</td></tr>");
                // Cancel discards the form by clearing #divnew and shows the workshop list again;
                // it makes no server call.
                strb.Append("<tr><td align='right'><input type='button' value='Save' class='buttonStyle' onclick='onIHWorkshopSaveClick()'/></td><td align='left'><input type='button' value='Cancel' class='buttonStyle' onclick=\"$('#divnew').html('');$('#divworkshops').show();ResizeIFrame()\"/></td></tr>");
            strb.Append("</table>");

            // This hidden table lists every department employee unchecked, with designation
            // disabled, independent of any committee data, and carries the id tbldeptstaff.
            strb.Append("<table width='100%' cellpadding='2' cellspacing='0' style='display:none' id='tbldeptstaff'>");
            strb.Append("<tr class='gvHeaderStyle'><td></td><td>Staff Name</td><td>Designation</td></tr>");
            foreach (System.Data.DataRow drstaff in dtemployees.Rows)
            {
                strb.Append("<tr>");
                    strb.Append("<td><input type='checkbox' value='" + drstaff["employeeid"].ToString() + "' onclick='onStaffCbClick(this)'/></td>");
                    strb.Append("<td align='left'>" + Html(drstaff["employeename"].ToString()) + "</td>");
                    strb.Append("<td align='left'><input type='text' name='designation' disabled='disabled' /></td>");
                strb.Append("</tr>");
            }
            strb.Append("</table>");
        }
        else
        {
            strb.Append("SE");
        }
        return strb.ToString();
    }

    [Ajax.AjaxMethod(Ajax.HttpSessionStateRequirement.ReadWrite)]
    public string SaveIHWorkshop(int serialno, string theme, string objective, string fromdate,string todate,string description,int[] arrcommitteno,string[] arrcommittename,string[] arrcommittestaff,string[] arrstaffdesignation,string[] arrcommittestudents,int noofattended,string filename)
    {
        string errmsg = string.Empty;
        int departmentid = 0; if (Session["DepartmentId"] != null) { departmentid = Convert.ToInt16(Session["DepartmentId"]); }
        if (departmentid > 0)
        {
            try
            {
                // The column types bound what the rows can hold: comitteno fits a byte (0–255) and
                // staffid fits a short. Values outside those ranges, or non-numeric text, fail
                // when assigned and end in the catch below.
                System.Data.DataTable dtcommittes = new System.Data.DataTable();
                dtcommittes.Columns.Add("serialno", typeof(int));
                dtcommittes.Columns.Add("comitteno", typeof(byte));
                dtcommittes.Columns.Add("comittename", typeof(string));
                System.Data.DataTable dtcommittestaff = new System.Data.DataTable();
                dtcommittestaff.Columns.Add("serialno", typeof(int));
                dtcommittestaff.Columns.Add("comitteno", typeof(byte));
                dtcommittestaff.Columns.Add("staffid", typeof(short));
                dtcommittestaff.Columns.Add("designation", typeof(string));
                System.Data.DataTable dtcommittestudents = new System.Data.DataTable();
                dtcommittestudents.Columns.Add("serialno", typeof(int));
                dtcommittestudents.Columns.Add("comitteno", typeof(byte));
                dtcommittestudents.Columns.Add("studentid", typeof(int));
                System.Data.DataRow dr = null;
                // arrcommittename is read at the same index as arrcommitteno, so it must have at
                // least as many entries, or an index exception is caught and its message is
                // returned.
                for (int i = 0; i < arrcommitteno.Length; i++)
                {
                    dr = dtcommittes.NewRow();
                    // The same serialno is copied into every row, including 0 for a new workshop;
                    // the key is left to InsertUpdateInHouseWorkshop.
                    dr["serialno"] = serialno;
                    dr["comitteno"] = arrcommitteno[i];
                    dr["comittename"] = arrcommittename[i];
                    dtcommittes.Rows.Add(dr);
                }
                // Each staff entry is "comitteno,staffid", for example "2,15". Entries whose
                // committee part is "0" are skipped. The designation comes from
                // arrstaffdesignation at the same index i, so both arrays must stay aligned even
                // for skipped entries.
                for (int i = 0; i < arrcommittestaff.Length; i++)
                {
                    string[] ids = arrcommittestaff[i].Split(',');
                    if (ids[0] != "0")
                    {
                        dr = dtcommittestaff.NewRow();
                        dr["serialno"] = serialno;
                        dr["comitteno"] = ids[0];
                        // An entry without a comma has no ids[1], and the resulting exception is
                        // caught and returned as the message.
                        dr["staffid"] = ids[1];
                        dr["designation"] = arrstaffdesignation[i];
                        dtcommittestaff.Rows.Add(dr);
                    }
                }
                // Student entries use the same "comitteno,studentid" form and the same "0" skip
                // rule, but carry no extra field.
                for (int i = 0; i < arrcommittestudents.Length; i++)
                {
                    string[] ids = arrcommittestudents[i].Split(',');
                    if (ids[0] != "0")
                    {
                        dr = dtcommittestudents.NewRow();
                        dr["serialno"] = serialno;
                        dr["comitteno"] = ids[0];
                        dr["studentid"] = ids[1];
                        dtcommittestudents.Rows.Add(dr);
                    }
                }
                NsCAPDAL.CAPAdminDAL objDAL = new NsCAPDAL.CAPAdminDAL();
                // Both dates pass through General.DateConversion before the save, so the strings
                // from the date pickers are not stored as typed.
                fromdate=General.DateConversion(fromdate);
                todate = General.DateConversion(todate);
                // Whatever message string the data layer returns is handed straight to the client
                // as the result.
                errmsg = objDAL.InsertUpdateInHouseWorkshop(serialno, departmentid, theme, objective, fromdate, todate, description, dtcommittes, dtcommittestaff, dtcommittestudents,noofattended,filename);
            }
            catch (Exception Ex)
            {
                // Exceptions are not rethrown; the client receives their message text in place of
                // the data layer's result.
                errmsg = Ex.Message;
            }
        }
        else
        {
            errmsg = "SE";
        }
        return errmsg;
    }

    [Ajax.AjaxMethod(Ajax.HttpSessionStateRequirement.ReadWrite)]
    public string SearchStudents(string studentname)
    {
        System.Text.StringBuilder strb = new System.Text.StringBuilder();
        int departmentid = 0; if (Session["DepartmentId"] != null) { departmentid = Convert.ToInt16(Session["DepartmentId"]); }
        if (departmentid > 0)
        {
            NsCAPDAL.CAPAdminDAL objDAL = new NsCAPDAL.CAPAdminDAL();
            // A null table signals an error. An empty table yields an empty string, so the client
            // gets no rows and no message.
            System.Data.DataTable dtable = objDAL.SearchStudents(departmentid, studentname);
            if (dtable != null)
            {
                // Only bare <tr> rows are produced, with no table wrapper, matching the student
                // rows built in ShowIHWorkshopDetails so they can be placed in the same table.
                foreach (System.Data.DataRow dr in dtable.Rows)
                {
                    strb.Append("<tr name='" + dr["studentid"].ToString() + "'>");
                    strb.Append("<td>" + Html(dr["rollno"].ToString()) + "</td>");
                    strb.Append("<td>" + Html(dr["studentname"].ToString()) + "</td>");
                    strb.Append("</tr>");
                }
            }
            else
            {
                strb.Append("<span class='style24'>Error while getting details</span>");
            }
        }
        else
        {
            strb.Append("SE");
        }
        return strb.ToString();
    }

    [Ajax.AjaxMethod(Ajax.HttpSessionStateRequirement.ReadWrite)]
    public string DeleteIHWorkshop(int serialno)
    {
        int departmentid = 0; if (Session["DepartmentId"] != null) { departmentid = Convert.ToInt16(Session["DepartmentId"]); }
        // Without a department, "SE" is returned and no delete call is made.
        if (departmentid <= 0) { return "SE"; }
        NsCAPDAL.CAPAdminDAL objDAL = new NsCAPDAL.CAPAdminDAL();
        // The department id goes with the key, and the data layer's result string is returned
        // unchanged.
        return objDAL.DeleteInHouseWorkshop(serialno, departmentid);
    }
}
