/*
 * Exercises the running site end to end through Site: the start page, sign-in and logout, the
 * instrument configuration page and manual MKT generation. Each test drives pages as a user would,
 * then checks the database with Scalar, seeding rows first where a page needs them. Tests that
 * touch equipment sign in as a user made by NewUser, whose unit keeps their rows apart from other
 * tests and earlier runs.
 */
using System;
using System.IO;
using Xunit;

public class StartPageTests
{
    [Fact]
    public void StartPage_AppliesTheLiteEditionToProjectMenu()
    {
        // Unlocks the two menus first, so the count below shows that loading the start page is
        // what locks them again.
        Site.Scalar("UPDATE ProjectMenu SET menuLock = 0 WHERE MenuCode IN (5, 48)");
        new Site().Get("default.aspx");
        Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM ProjectMenu WHERE menuLock = 1 AND MenuCode IN (5, 48)"));
        Assert.Contains("UserGroupLite_help", (string)Site.Scalar("SELECT MenuInformation FROM ProjectMenu WHERE MenuCode = 4"));
        Assert.Equal("A", Site.Scalar("SELECT MenuType FROM ProjectMenu WHERE MenuCode = 2"));
    }

    [Fact]
    public void SignIn_GoodPasswordReachesCompanyInformation_WrongOneStays()
    {
        // A wrong password keeps the browser on the login page with an alert instead of
        // redirecting.
        Site wrong = Site.SignIn("admin", "wrong");
        Assert.EndsWith("default.aspx", wrong.Url);
        Assert.Contains("Invalid User Name or Password", wrong.Alerts);
        Assert.EndsWith("CompanyInformation.aspx", Site.SignIn().Url);
    }

    [Fact]
    public void CompanyInformation_ShowsTheVersionAndLogsTheVisit()
    {
        // Counted before signing in, so the check below needs exactly one new log row for the
        // visit.
        long visits = (long)Site.Scalar("SELECT COUNT(*) FROM UserLogMaster WHERE UserId = 1");
        Site site = Site.SignIn();
        Assert.Contains("VERSION : 2.1.1 Lite", site.Html);
        Assert.Equal(visits + 1, Site.Scalar("SELECT COUNT(*) FROM UserLogMaster WHERE UserId = 1"));
    }

    [Fact]
    public void LogOut_AuditsRemovesTheChartAndEndsTheSession()
    {
        long unit;
        string user = Site.NewUser(out unit);
        long userId = (long)Site.Scalar("SELECT UserId FROM UserMaster WHERE UserName = @p0", user);
        // The chart picture is named after the user's id; the test creates one so that logging out
        // can be seen to delete it.
        string chart = Site.RepositoryFile("Web/TempImages/ChartPicture" + userId + ".png");
        Directory.CreateDirectory(Path.GetDirectoryName(chart));
        File.WriteAllText(chart, "chart");
        // The logout page is loaded in the same cookie session that SignIn left on the company
        // page.
        Site site = Site.SignIn(user, "pw").Get("logout.aspx");
        Assert.EndsWith("default.aspx", site.Url);
        Assert.False(File.Exists(chart));
        // Exactly one audit row is expected, which holds because this test created the user.
        Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM UserAuditTrail WHERE UserId = @p0 AND Description = 'User Logged Out'", userId));
        // The same cookie session now gets a server error from this page, so logging out must have
        // ended the session.
        Assert.Equal(500, site.Get("manualmkt.aspx?PgAccess=1111&MDN=Manual%20MKT").Status);
    }
}

public class InstrumentConfigTests
{
    /// <summary>
    /// Every access digit in PgAccess is 1.
    /// </summary>
    const string Page = "InstrumentConfig.aspx?PgAccess=1111&MNN=Instrument%20Configuration&SearchCode=EquipmentMasterSearch";

    // Check Available with the address, then the timer's ticks until the page tells the outcome
    static Site Check(Site site, string address, params string[] fields)
    {
        // The address must have four dot-separated parts; fewer throw at parts[3].
        string[] parts = address.Split('.');
        site.Event("imgbtnCheckAvailable", "txtEquipmentId1", parts[0], "txtEquipmentId2", parts[1], "txtEquipmentId3", parts[2], "txtEquipmentId4", parts[3]);
        // Polls at most 20 times, half a second apart, so about ten seconds, and stops at the
        // first alert starting with Equipment. If the first response already has one, no tick is
        // posted.
        for (int tick = 0; tick < 20 && !site.Alerts.Exists(a => a.StartsWith("Equipment")); tick++)
        {
            System.Threading.Thread.Sleep(500);
            // The given fields go with every tick, since each tick's form is rebuilt from the
            // response before it.
            site.Event("tmrCheckInstrument", fields);
        }
        return site;
    }

    static Site AddWithNewUser(out long unit)
    {
        // A fresh user means a fresh unit, so the counts below see only this test's equipment; Add
        // then puts the page in add mode.
        return Site.SignIn(Site.NewUser(out unit), "pw").Get(Page).Click("iERPToolBar1$btnAdd");
    }

    [Fact]
    public void Equipment_AddCheckSaveFindEditSave()
    {
        long unit;
        // The name is posted with each poll so it is still in the form when the check finishes.
        Site site = Check(AddWithNewUser(out unit), "127.0.0.5", "txtEquipmentName", "Freezer 1");
        Assert.Contains("Equipment Recognized Successfully", site.Alerts);
        // The check fills the equipment type from the device found at that address.
        Assert.Equal("Temperature Logger 16 Channel", site.Fields["txtEquipmentType"]);
        // Choosing B renders the biometric address and access-user fields, which must be on the
        // page before Save posts them.
        site.Event("cmbDoorAccessType", "cmbDoorAccessType", "B");
        site.Click("iERPToolBar1$btnSave", "txtaccessUseName1", "Ravi", "txtaccessUseCode1", "101", "chkDoorAccessUserNameDisplay", "on",
            "txtBiometricIPAddress1", "127", "txtBiometricIPAddress2", "0", "txtBiometricIPAddress3", "0", "txtBiometricIPAddress4", "9");
        Assert.Contains("Equipment Saved Successfully", site.Alerts);
        long id = (long)Site.Scalar("SELECT EquipmentMasterId FROM EquipmentMaster WHERE BusinessUnitId = @p0 AND EquipmentId = '127.0.0.5' "
            + "AND EquipmentType = 'Temperature Logger 16 Channel' AND Version = '2.1' AND ActiveChannel = 16 AND DoorAccessType = 'B' "
            + "AND BiometricIPAddress = '127.0.0.9' AND DoorAccessUserNameDisplay = 1 AND EquipmentAccessUserCode = '101,,,,,'", unit);
        // One pending write row with status P is expected, its label the user name and code joined
        // by a tilde: Ravi~101.
        Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM EquipmentMasterWrite WHERE EquipmentMasterId = @p0 AND Status = 'P' AND SettingParameterLabel = 'Ravi~101'", id));

        site.Click("iERPToolBar1$btnFind");
        Assert.Contains(">Freezer 1</option>", site.Html);
        // The record is chosen by posting its id as the list's value, as selecting it in the list
        // would.
        site.Click("iERPToolBar1$btnEdit", "iERPToolBar1$lstRecordList", id.ToString());
        // Edit must reload each of these controls from the saved record, including the last
        // octets, the access user and the checked display box.
        Assert.Equal(new[] { "Freezer 1", "5", "9", "Ravi", "101", "Active", "on" }, new[] { site.Fields["txtEquipmentName"], site.Fields["txtEquipmentId4"],
            site.Fields["txtBiometricIPAddress4"], site.Fields["txtaccessUseName1"], site.Fields["txtaccessUseCode1"], site.Fields["txtStatus"], site.Fields["chkDoorAccessUserNameDisplay"] });
        site.Click("iERPToolBar1$btnSave", "txtEquipmentName", "Freezer 2");
        Assert.Equal("Freezer 2", Site.Scalar("SELECT EquipmentName FROM EquipmentMaster WHERE EquipmentMasterId = @p0", id));
        // Still one equipment and one write row, so the second save updated the records rather
        // than adding new ones.
        Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM EquipmentMaster WHERE BusinessUnitId = @p0", unit));
        Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM EquipmentMasterWrite WHERE EquipmentMasterId = @p0", id));
        // The equipment-type search variant of the page must list the renamed equipment as well.
        Assert.Contains(">Freezer 2</option>", site.Get(Page.Replace("EquipmentMasterSearch", "EquipmentTypeSearch")).Click("iERPToolBar1$btnFind").Html);
    }

    [Fact]
    public void Check_AnAddressThatNoDeviceHas_IsNotRecognized()
    {
        long unit;
        // No device answers at this address, and no extra fields are posted during the poll.
        Site site = Check(AddWithNewUser(out unit), "127.0.0.77");
        Assert.Contains("Equipment Not Recognized, Please Try Again", site.Alerts);
        Assert.Equal("", site.Fields["txtEquipmentType"]);
        // An unrecognized check must leave no write rows for the unit.
        Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM EquipmentMasterWrite WHERE BusinessUnitId = @p0", unit));
    }

    [Fact]
    public void BreakCheck_StopsTheCheckAndItsTimer()
    {
        long unit;
        Site site = AddWithNewUser(out unit);
        // Posts the check once without polling, so the page is still in its checking state.
        site.Event("imgbtnCheckAvailable", "txtEquipmentId1", "127", "txtEquipmentId2", "0", "txtEquipmentId3", "0", "txtEquipmentId4", "5");
        Assert.Contains("Checking equipment", site.Html);
        site.Event("imgbtnBreakCheck");
        // After the break no write row for the unit may stay in status SP.
        Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM EquipmentMasterWrite WHERE BusinessUnitId = @p0 AND Status = 'SP'", unit));
        // A tick posted after the break must no longer run the check: the checking text is gone,
        // the timer is rendered disabled and no alert appears.
        site.Event("tmrCheckInstrument");
        Assert.DoesNotContain("Checking equipment", site.Html);
        Assert.Contains("\"enabled\":false", site.Html);
        Assert.Empty(site.Alerts);
    }

    [Fact]
    public void Add_InTheLiteEdition_IsRefusedFromTheSixthActiveEquipment()
    {
        long unit;
        string user = Site.NewUser(out unit);
        // Six rows: the first five have status 0 and the sixth 1. Add is expected to pass with
        // five at status 0 and be refused once all six are.
        for (int i = 0; i < 6; i++) Site.Scalar("INSERT INTO EquipmentMaster (BusinessUnitId, BranchId, EquipmentName, EquipmentStatus) VALUES (@p0, @p0, 'E', @p1)", unit, i == 5 ? 1 : 0);
        Site site = Site.SignIn(user, "pw").Get(Page).Click("iERPToolBar1$btnAdd");
        Assert.DoesNotContain("Can not add more then 6 Equipment !!", site.Alerts);
        // Save must be on the page and not rendered disabled.
        Assert.True(site.Html.Contains("id=\"iERPToolBar1_btnSave\"") && !site.Html.Contains("disabled=\"disabled\" id=\"iERPToolBar1_btnSave\""));

        // Puts all six rows at status 0, the count at which Add is refused.
        Site.Scalar("UPDATE EquipmentMaster SET EquipmentStatus = 0 WHERE BusinessUnitId = @p0", unit);
        // In add mode the tool bar leaves Add disabled, so Refresh returns it to view mode before
        // Add is clicked again.
        site.Click("iERPToolBar1$btnRefresh").Click("iERPToolBar1$btnAdd");
        Assert.Contains("Can not add more then 6 Equipment !!", site.Alerts);
        Assert.Contains("disabled=\"disabled\" id=\"iERPToolBar1_btnSave\"", site.Html);
    }

    [Fact]
    public void DoorAccessType_ShowsItsPanels_AndUserNameDisplaySaysItsState()
    {
        long unit;
        Site site = AddWithNewUser(out unit);
        // With N neither the biometric address nor the access-user fields are rendered.
        Assert.DoesNotContain("txtBiometricIPAddress1", site.Event("cmbDoorAccessType", "cmbDoorAccessType", "N").Html);
        site.Event("cmbDoorAccessType", "cmbDoorAccessType", "P");
        Assert.True(site.Html.Contains("chkDoorAccessUserNameDisplay") && !site.Html.Contains("txtBiometricIPAddress1") && !site.Html.Contains("txtaccessUseName1"));
        site.Event("cmbDoorAccessType", "cmbDoorAccessType", "B");
        Assert.True(site.Html.Contains("txtBiometricIPAddress1") && site.Html.Contains("txtaccessUseName6"));
        // Posting the check box as on must show the Enabled label.
        Assert.Contains(">Enabled</label>", site.Event("chkDoorAccessUserNameDisplay", "chkDoorAccessUserNameDisplay", "on").Html);
        // Removing the entry posts the box unchecked, as a browser sends nothing for an unchecked
        // box.
        site.Fields.Remove("chkDoorAccessUserNameDisplay");
        Assert.Contains(">Disabled</label>", site.Event("chkDoorAccessUserNameDisplay").Html);
    }
}

public class ManualMKTTests
{
    [Fact]
    public void Generate_StoresTheMeanKineticTemperaturePerChannel_AndABadDateFails()
    {
        long unit;
        string user = Site.NewUser(out unit);
        long userId = (long)Site.Scalar("SELECT UserId FROM UserMaster WHERE UserName = @p0", user);
        // Adds status 0 equipment in the test's unit. BranchId holds the same unit value, which
        // the next query uses to find the id.
        Site.Scalar("INSERT INTO EquipmentMaster (BusinessUnitId, BranchId, EquipmentName, EquipmentStatus) VALUES (@p0, @p0, 'Cold Room', 0)", unit);
        long id = (long)Site.Scalar("SELECT EquipmentMasterId FROM EquipmentMaster WHERE BranchId = @p0", unit);
        // An hour ago falls inside the page's default range of yesterday to today.
        string hourAgo = DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss");
        // Channel 1 gets 20 and 30 in range; channel 2 gets 5 in range and 50 dated far outside
        // it.
        Site.Scalar("INSERT INTO EquipmentLog (EquipmentMasterId, Channel, LogDateTime, Temperature) VALUES (@p0, 1, @p1, 20), (@p0, 1, @p1, 30), (@p0, 2, @p1, 5), (@p0, 2, '2001-01-01 00:00:00', 50)", id, hourAgo);

        Site site = Site.SignIn(user, "pw").Get("manualmkt.aspx?PgAccess=1111&MDN=Manual%20MKT");
        Assert.Contains("<option value=\"" + id + "\">Cold Room</option>", site.Html);
        Assert.Equal(DateTime.Today.AddDays(-1), Convert.ToDateTime(site.Fields["txtFromDate"]));
        Assert.Equal(DateTime.Today, Convert.ToDateTime(site.Fields["txtToDate"]));
        Assert.Contains("Manaul MKT Generated Sucessfully", site.Click("btnGenerate", "cmbInstrument", id.ToString()).Alerts);
        // Channel 1's expected 26.26 lies above the plain mean of 25, as mean kinetic temperature
        // weights warmer readings more.
        Assert.Equal(26.26, Math.Round((double)Site.Scalar("SELECT MKT FROM EquipmentMKT WHERE EquipmentMasterId = @p0 AND Channel = 1", id), 2));
        // Only the reading of 5 is in range, so channel 2's value is that reading itself; counting
        // the out-of-range 50 would raise it.
        Assert.Equal(5.0, Math.Round((double)Site.Scalar("SELECT MKT FROM EquipmentMKT WHERE EquipmentMasterId = @p0 AND Channel = 2", id), 6));

        // An unparseable from date must make generation fail with an alert.
        Assert.Contains("Manaul MKT Generation failed", site.Click("btnGenerate", "cmbInstrument", id.ToString(), "txtFromDate", "not a date").Alerts);
        // Both attempts, the success and the failure, are audited; the pattern matches both
        // messages as the page spells them.
        Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM UserAuditTrail WHERE UserId = @p0 AND Description LIKE 'Manaul MKT Generat%'", userId));
    }
}
