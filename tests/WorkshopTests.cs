/*
 * Drives the running site over HTTP as the page's script does. A cookie-keeping HttpClient stands
 * for one browser session, and a department is chosen by posting to Default.aspx. The
 * Academics_ihworkshop methods are called by posting JSON argument arrays to the ajax handler.
 * Each test puts a fresh Guid in its theme, so rows left by other runs never match. Sessions of
 * department 2 check that one department cannot see or change another's workshops.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// Talks to the running site (./site.sh start) as the page's script does.
public class WorkshopTests
{
    const string Site = "http://127.0.0.1:8080/";

    // A browser's session, with the department chosen on the start page (none for 0).
    static HttpClient Session(int departmentid)
    {
        HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Site) };
        // For 0 nothing is posted, so the session has no department.
        if (departmentid > 0)
        {
            HttpResponseMessage page = client.PostAsync("Default.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["departmentid"] = departmentid.ToString() })).Result;
            // Finding the registered script object shows the page itself was served, not an error
            // page.
            Assert.Contains("var Academics_ihworkshop", page.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result);
        }
        return client;
    }

    static string Call(HttpClient client, string method, params object[] args)
    {
        // The body is a JSON array in parameter order, which the handler converts element by
        // element to the method's parameter types.
        string answer = client.PostAsync("ajax/Academics_ihworkshop.ashx?m=" + method, new StringContent(JsonSerializer.Serialize(args))).Result.Content.ReadAsStringAsync().Result;
        JsonElement json = JsonDocument.Parse(answer).RootElement;
        // Any error reply fails the test here, so refusals are checked through the value returned,
        // such as "SE" or a non-empty message.
        Assert.Equal(JsonValueKind.Null, json.GetProperty("error").ValueKind);
        return json.GetProperty("value").GetString()!;
    }

    static string Save(HttpClient client, int serialno, string theme, string fromdate, int committees)
    {
        // Each of the five arrays is cut to its first committees entries: 2 sends both committees,
        // 1 keeps only Organising's values, and 0 sends empty arrays. The end date, attendance 40
        // and file name are fixed.
        return Call(client, "SaveIHWorkshop", serialno, theme, "Objective", fromdate, "06/01/2027", "Description",
            new[] { 1, 2 }.Take(committees), new[] { "Organising", "Technical" }.Take(committees), new[] { "1,1", "2,2" }.Take(committees),
            new[] { "Convener", "Coordinator" }.Take(committees), new[] { "1,1", "2,2" }.Take(committees), 40, "brochure.pdf");
    }

    // Saves a new workshop with two committees and answers its serialno, read off the list.
    static int SaveNew(HttpClient client, string theme)
    {
        Assert.Equal("", Save(client, 0, theme, "05/01/2027", 2));
        // The lazy pattern takes the first onWorkshopShowClick(n) after the theme's cell, so a row
        // ending "...Listed x</td>...onWorkshopShowClick(17)" gives 17. The Guid makes the theme
        // match one row only.
        return int.Parse(Regex.Match(Call(client, "FillIHWorkshops", true, true, true), theme + "</td>.*?onWorkshopShowClick\\((\\d+)\\)").Groups[1].Value);
    }

    [Fact]
    public void WithoutDepartmentTheMethodsAnswerSE()
    {
        HttpClient client = Session(0);
        Assert.Equal("SE", Call(client, "FillIHWorkshops", true, true, true));
        Assert.Equal("SE", Call(client, "ShowIHWorkshopDetails", 0));
        Assert.Equal("SE", Save(client, 0, "No department", "05/01/2027", 2));
        Assert.Equal("SE", Call(client, "SearchStudents", "a"));
        Assert.Equal("SE", Call(client, "DeleteIHWorkshop", 0));
    }

    [Fact]
    public void SavedWorkshopIsListedInItsDepartmentAsTheFlagsAllow()
    {
        HttpClient client = Session(1);
        string theme = "Listed " + Guid.NewGuid();
        int serialno = SaveNew(client, theme);
        string list = Call(client, "FillIHWorkshops", true, true, true);
        // Both dates come back in dd/MM/yyyy, as the database formats them.
        Assert.Contains(theme + "</td><td align='left'>05/01/2027</td><td align='left'>06/01/2027</td>", list);
        Assert.Contains("onIHWorkshopDeleteClick(" + serialno + ")", list);
        // With all three flags false the list has no add, show or delete controls.
        string readOnly = Call(client, "FillIHWorkshops", false, false, false);
        Assert.DoesNotContain("Add New", readOnly);
        Assert.DoesNotContain("onWorkshopShowClick", readOnly);
        Assert.DoesNotContain("onIHWorkshopDeleteClick", readOnly);
        Assert.DoesNotContain(theme, Call(Session(2), "FillIHWorkshops", true, true, true));
    }

    [Fact]
    public void DetailsShowTheSavedWorkshopAndTheDepartmentsStaff()
    {
        HttpClient client = Session(1);
        string theme = "Details " + Guid.NewGuid();
        int serialno = SaveNew(client, theme);
        string html = Call(client, "ShowIHWorkshopDetails", serialno);
        Assert.Contains("'80'>" + theme + "</textarea>", html);
        Assert.Contains("center' value='40'", html);
        Assert.Contains("id='txtname_2' value='Technical'", html);
        Assert.Matches("id='tblstaff_1'.*value='1' checked='checked'[^>]*/></td><td align='left'>Anitha Rao</td><td align='left'><input type='text' name='designation' value='Convener'", html);
        Assert.Matches("id='tblstudents_2'.*<tr name='2'><td>CS102</td><td>Deepa Krishnan</td></tr>", html);
        Assert.DoesNotContain("Dinesh Pillai", html);
        Assert.DoesNotContain("Esther Joseph", html);
        // Serial number 0 gives the empty form, which still lists the department's staff.
        Assert.Contains("Chitra Nair", Call(client, "ShowIHWorkshopDetails", 0));
        // Neither the workshop nor its committee names reach department 2.
        string other = Call(Session(2), "ShowIHWorkshopDetails", serialno);
        Assert.DoesNotContain(theme, other);
        Assert.DoesNotContain("Organising", other);
    }

    [Fact]
    public void SavingAgainUpdatesTheWorkshopAndReplacesItsCommittees()
    {
        HttpClient client = Session(1);
        string theme = "Updated " + Guid.NewGuid();
        int serialno = SaveNew(client, "Before " + theme);
        Assert.Equal("", Save(client, serialno, theme, "04/01/2027", 1));
        // Department 2 cannot update department 1's workshop; the checks below show the first
        // save's values are unchanged.
        Assert.NotEqual("", Save(Session(2), serialno, "Other", "04/01/2027", 0));
        string html = Call(client, "ShowIHWorkshopDetails", serialno);
        Assert.Contains(">" + theme + "</textarea>", html);
        Assert.Contains("id='txtfdate' value='04/01/2027'", html);
        Assert.Contains("id='txtname_1' value='Organising'", html);
        // The update sent one committee, so the second one saved earlier is gone.
        Assert.DoesNotContain("txtname_2", html);
    }

    [Fact]
    public void AnUnreadableDateAnswersAMessageAndSavesNothing()
    {
        HttpClient client = Session(1);
        string theme = "Bad date " + Guid.NewGuid();
        // 31 February is no date, so the save answers a message and the list stays without the
        // theme.
        Assert.NotEqual("", Save(client, 0, theme, "31/02/2027", 2));
        Assert.DoesNotContain(theme, Call(client, "FillIHWorkshops", true, true, true));
    }

    [Fact]
    public void DeletingRemovesTheWorkshop()
    {
        HttpClient client = Session(1);
        string theme = "Deleted " + Guid.NewGuid();
        int serialno = SaveNew(client, theme);
        // The answer is not checked here, since a delete from the wrong department still answers
        // empty; the next line shows the row survives.
        Call(Session(2), "DeleteIHWorkshop", serialno);
        Assert.Contains(theme, Call(client, "FillIHWorkshops", true, true, true));
        Assert.Equal("", Call(client, "DeleteIHWorkshop", serialno));
        Assert.DoesNotContain(theme, Call(client, "FillIHWorkshops", true, true, true));
    }

    [Fact]
    public void SearchListsTheDepartmentsStudentsWhoseNameHoldsTheText()
    {
        // The search text differs in case from the names found, and a matching name outside
        // department 1 is left out.
        string found = Call(Session(1), "SearchStudents", "AR");
        Assert.Contains("<td>CS101</td><td>Arjun Menon</td></tr>", found);
        Assert.Contains("<td>CS103</td><td>Karthik Reddy</td></tr>", found);
        Assert.DoesNotContain("Deepa", found);
        Assert.DoesNotContain("Arun Prakash", found);
    }

    [Fact]
    public void UploadedBrochureIsStoredUnderTheNameAnswered()
    {
        HttpClient client = Session(1);
        byte[] bytes = Guid.NewGuid().ToByteArray();
        // The file part is named "file" with the original name brochure.pdf; the random bytes make
        // its content unique to this run.
        MultipartFormDataContent form = new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", "brochure.pdf" } };
        string name = client.PostAsync("Academics/Upload.ashx", form).Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        Assert.EndsWith("brochure.pdf", name);
        // The stored file is served back under Brochures/ with the name answered, byte for byte.
        Assert.Equal(bytes, client.GetByteArrayAsync("Brochures/" + name).Result);
    }
}
