<%@ Page Language="C#" AutoEventWireup="true" Inherits="Academics_ihworkshop" %>
<!DOCTYPE html>
<html>
<head>
    <title>In-House Workshops</title>
    <link rel="stylesheet" href="../node_modules/jquery-ui/dist/themes/base/jquery-ui.min.css" />
    <script src="../node_modules/jquery/dist/jquery.min.js"></script>
    <script src="../node_modules/jquery-ui/dist/jquery-ui.min.js"></script>
<style>
.editimage, .deleteimage { text-decoration: underline; }
.editimage::after { content: 'Edit'; }
.deleteimage::after { content: 'Delete'; }
#divsearch { position: absolute; background: #fff; border: 1px solid #888; }
</style>
<script>
var workshopserialno = 0, searchtable = null;

// "SE": no department in the session; back to the start page to choose one.
function signedIn(value) {
  if (value == 'SE') { window.location.href = '../Default.aspx'; return false; }
  return true;
}

function fillWorkshops() {
  Academics_ihworkshop.FillIHWorkshops(true, true, true, function (r) {
    if (signedIn(r.value)) { $('#divworkshops').html(r.value || r.error).show(); ResizeIFrame(); }
  });
}
$(fillWorkshops);

function ResizeIFrame() {
  if (window.frameElement) { window.frameElement.style.height = document.body.scrollHeight + 'px'; }
}

function onWorkshopShowClick(serialno) {
  Academics_ihworkshop.ShowIHWorkshopDetails(serialno, function (r) {
    if (!signedIn(r.value)) { return; }
    workshopserialno = serialno;
    $('#divworkshops').hide();
    $('#divnew').html(r.value || r.error);
    $('.datePicker').datepicker({ dateFormat: 'dd/mm/yy' });
    ResizeIFrame();
  });
}

function onnocomitteblur(input) {
  var count = parseInt(input.value, 10) || 0, have = $("#divcomittes div[name='comitte']").length, no;
  for (no = have + 1; no <= count; no++) {
    $('#divcomittes').append("<h1>Comitte-" + no + "</h1><div name='comitte' id='divcom_" + no + "'><table width='100%' cellpadding='2' cellspacing='0'>"
      + "<tr><td align='right'>Comitte Name</td><td align='left'><input type='text' id='txtname_" + no + "' maxlength='50' style='width:75%'/></td></tr>"
      + "<tr class='gvHeaderStyle'><td width='50%' align='left'>Staff</td><td align='left'>Students</td></tr>"
      + "<tr><td valign='top'><div style='height:200px;overflow-y:scroll'><table width='100%' cellpadding='2' cellspacing='0' name='staff' id='tblstaff_" + no + "' class='popupTable'>"
      + $('#tbldeptstaff').html() + "</table></div></td>"
      + "<td valign='top'><table width='100%' cellpadding='2' cellspacing='0' class='popupTable' name='students' id='tblstudents_" + no + "'>"
      + "<tr><td>Search by name</td><td align='left'><input type='text' name='studentsearch' style='width:90%'/></td></tr></table></td></tr></table></div>");
  }
  for (no = have; no > count; no--) {
    $('#divcom_' + no).prev('h1').remove();
    $('#divcom_' + no).remove();
  }
  ResizeIFrame();
}

function onStaffCbClick(checkbox) {
  $(checkbox).closest('tr').find("input[name='designation']").prop('disabled', !checkbox.checked);
}

function validate(event) {
  if (event.charCode && (event.charCode < 48 || event.charCode > 57)) { event.preventDefault(); }
}

function onIHWorkshopSaveClick() {
  var file = $('#filebroucher')[0].files[0], data = new FormData();
  if (!file) { saveWorkshop($('#spnfile').text()); return; }
  data.append('file', file);
  $.ajax({ url: 'Upload.ashx', type: 'POST', data: data, processData: false, contentType: false })
    .done(function (name) { $('#spnfile').text(name); $('#filebroucher').val(''); saveWorkshop(name); })
    .fail(function (xhr) { alert('Upload failed: ' + xhr.statusText); });
}

function saveWorkshop(filename) {
  var nos = [], names = [], staff = [], designations = [], students = [];
  $("#divcomittes div[name='comitte']").each(function () {
    var no = this.id.split('_')[1];
    nos.push(parseInt(no, 10));
    names.push($('#txtname_' + no).val());
    $('#tblstaff_' + no + ' input:checkbox:checked').each(function () {
      staff.push(no + ',' + this.value);
      designations.push($(this).closest('tr').find("input[name='designation']").val());
    });
    $('#tblstudents_' + no + ' tr[name]').each(function () { students.push(no + ',' + $(this).attr('name')); });
  });
  Academics_ihworkshop.SaveIHWorkshop(workshopserialno, $('#txttheme').val(), $('#txtobjective').val(), $('#txtfdate').val(), $('#txttdate').val(),
    $('#txtdescription').val(), nos, names, staff, designations, students, parseInt($('#txtnoa').val(), 10) || 0, filename, function (r) {
      if (!signedIn(r.value)) { return; }
      if (r.value === '') { $('#divnew').html(''); fillWorkshops(); } else { alert(r.value || r.error); }
    });
}

function onIHWorkshopDeleteClick(serialno) {
  if (!confirm('Delete this workshop?')) { return; }
  Academics_ihworkshop.DeleteIHWorkshop(serialno, function (r) {
    if (signedIn(r.value) && r.value !== '') { alert(r.value || r.error); }
    fillWorkshops();
  });
}

// Student search: the rows found are those a committee's students table holds; a click adds one, a click in the table takes it out.
$(document).on('keyup', "input[name='studentsearch']", function () {
  var box = this;
  searchtable = $(box).closest('table');
  if (box.value == '') { $('#divsearch').hide(); return; }
  Academics_ihworkshop.SearchStudents(box.value, function (r) {
    if (!signedIn(r.value)) { return; }
    var at = $(box).offset();
    $('#divsearch').html("<table class='popupTable'>" + (r.value || r.error) + '</table>').css({ left: at.left, top: at.top + box.offsetHeight }).show();
  });
});
$(document).on('click', '#divsearch tr', function () {
  if (searchtable.find("tr[name='" + $(this).attr('name') + "']").length == 0) { searchtable.append(this); }
  $('#divsearch').hide();
  ResizeIFrame();
});
$(document).on('click', "table[name='students'] tr[name]", function () { $(this).remove(); });
</script>
</head>
<body>
    <form id="form1" runat="server">
        <div id="divworkshops"></div>
        <div id="divnew"></div>
        <div id="divsearch" style="display:none"></div>
    </form>
</body>
</html>
